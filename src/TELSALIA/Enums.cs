/*
 * Layout, alignment, icon placement, slide direction, easing and image-fit options used by the
 * TELSALIA widgets.
 */
namespace TELSALIA {
	public enum Layout { HORIZONTAL, VERTICAL }

	public enum XAlign { LEFT, CENTER, RIGHT }

	public enum YAlign { TOP, CENTER }

	public enum IconPos { LEFT, RIGHT, TOP }

	public enum Direction { NONE, BOTTOM, TOP, LEFT, RIGHT }

	public enum AnimEffect { NONE, BOUNCE, ELASTIC, EASEIN, EASEOUT }

	public enum ImageMode { STRETCH, FIT }
}
