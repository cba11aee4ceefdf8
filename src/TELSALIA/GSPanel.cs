using CocosSharp;

namespace TELSALIA
{
    /// <summary>
    /// Represents a single game panel for GSPanelsLayer
    /// </summary>
	public class GSPanel : CCNode
	{
        /// <summary>
        /// The GSPanelsLayer to which this GSPanel belongs
        /// </summary>
		private GSPanelsLayer layer;
		
        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSPanel"/> class
        /// </summary>
        /// <param name="layer">the gs panels layer.</param>
		public GSPanel (GSPanelsLayer layer)
		{
            // The panel only keeps a reference to its layer. AddPanel on the layer is what places
            // and attaches it.
            this.layer = layer;
		}
	}
}
