/*
 * Builds a scrollable help screen: a white background, ten wrapped text labels stacked in a
 * vertical layout inside a scroll view, a fixed header with an icon over a white strip, and a back
 * button in the top-left corner. The constructor creates the root layer, builds the whole
 * interface from that layer's content size, and then schedules per-frame updates. Each frame,
 * Update passes the elapsed time on to the scroll view. Pressing the back button plays a click
 * sound and hands navigation back to the game controller.
 */
using System;
using CocosSharp;
using TELSALIA;
using Loteria.GS;
using Loteria;

namespace Loteria.Scenes
{
    public class InfoScene : BaseScene
    {
		/// <summary>
		/// Root layer for the whole scene, returned by GetMainLayer; every node below is added to
		/// it, so its content size drives all sizes and positions.
		/// </summary>
		CCLayer layer;
		private GSScrollView scrollView;
		private GSButton backButton;
		private GSVerticalLayout contentLayout;
        public InfoScene(CCGameView gameView) : base(gameView)
        {
            // The anchor is the upper-left corner, and it is honoured when the layer is positioned
            // because IgnoreAnchorPointForPosition is false.
            layer = new CCLayer
            {
                IgnoreAnchorPointForPosition = false,
                AnchorPoint = CCPoint.AnchorUpperLeft
            };
            AddChild(layer);
            // CreateInterface reads layer.ContentSize for every size and position, so it runs only
            // after the layer exists and has been added to the scene.
            CreateInterface();
            // Registers this node for per-frame Update calls; without it the scroll view would
            // never receive its time step.
            Schedule();
        }
        public override CCLayer GetMainLayer()
        {
            return layer;
        }


        /// <summary>
        /// Builds the nodes in back-to-front order: background, scrolling text, header strip and
        /// icon, then the back button, and finally the button's listener.
        /// </summary>
        private void CreateInterface()
        {
			CCDrawNode background = new CCDrawNode();
			background.DrawRect(new CCRect(0, 0, layer.ContentSize.Width, layer.ContentSize.Height), new CCColor4B(1f, 1f, 1f, 1f));
			layer.AddChild(background, zOrder:0);

            float halfScreenWidth = layer.ContentSize.Width / 2;
            float halfScreenHeight = layer.ContentSize.Height / 2;
			float screenWidth = layer.ContentSize.Width;
			float screenHeight = layer.ContentSize.Height;
			// Every label wraps at 90% of the screen width; with a 720-wide layer that is 648.
			float width_90 = screenWidth * .9f;


			// Text of the info scene
			GSLabel introInfo = new GSLabel("Loteria Original es una applicacion para crear, guardar, y usar tablas del juego Loteria.", 22, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Black,
			};
            introInfo.SetWidth(width_90);
			introInfo.SetPadding(10);
            GSLabel creatingTablesInfo = new GSLabel("En la pagina Mis Tablas econtraras tus tablas, un boton para crear tablas nuevas, un boton para empezar a jugar, y tres tipos de modo de seleccion.", 18, new GSFont("tahoma-44", true))
            {
                Color = CCColor3B.Blue
            };
            creatingTablesInfo.SetWidth(width_90);
            creatingTablesInfo.SetPadding(10);
            GSLabel newTableInfo = new GSLabel(
				"Si presionas el boton de Nueva Tabla, podras crear una tabla nueva. Podras escoger las cartas que te gusten," +
				" simplemente presiona donde queries la carta y luego presiona la carta de tu gusto." +
				" Si quieres puedes llenar la carta automaticamente, solo presiona Llenar Automaticamente." +
				" Cuando termines de llenar tu carta, no olvides guardar tu carta.", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Black
			};
			newTableInfo.SetWidth(width_90);
			newTableInfo.SetPadding(10);
			GSLabel oldTableInfo = new GSLabel(
				"Si presionas una de tus tablas podras verla de cercas. Ahi podras borrar o editar tu tabla.", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Red
			};
			oldTableInfo.SetWidth(width_90);
			oldTableInfo.SetPadding(10);
			GSLabel playInfo = new GSLabel("Cuando estes listo(a) para jugar solo marca tus tablas con la flechita verde y" +
				" presiona el boton de jugar.", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Black
			};
			playInfo.SetWidth(width_90);
			playInfo.SetPadding(10);
			GSLabel playingTablesInfo = new GSLabel("Aqui podras ver todas tus tablas simplemente desliza hacia el lado. Tambien puedes dar las cartas solo presiona la carta verde." +
				" Cuando ganes or pierdas presiona el boton adecuado para marcar y contar tus ganadas o perdidas.", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Blue
			};
			playingTablesInfo.SetWidth(width_90);
			playingTablesInfo.SetPadding(10);
			GSLabel musicText = new GSLabel("Musica proporcionado por:", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Red,
				TextAlignment = CCTextAlignment.Center,
			};
			musicText.SetWidth(width_90);
			musicText.SetPadding(10, 10, 5, 10);
			GSLabel musicLinkText = new GSLabel("Compositor Ejemplo", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Black,
				TextAlignment = CCTextAlignment.Center,
			};
			musicLinkText.SetWidth(width_90);
			musicLinkText.SetPadding(5, 10, 10, 10);
			GSLabel soundText = new GSLabel("Sonidos proporcionados por:", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Red,
				TextAlignment = CCTextAlignment.Center,
			};
			soundText.SetWidth(width_90);
			soundText.SetPadding(10, 10, 5, 10);
			GSLabel soundLinkText = new GSLabel("NoiseForFun.com", 18, new GSFont("tahoma-44", true))
			{
				Color = CCColor3B.Black,
				TextAlignment = CCTextAlignment.Center,
			};
			soundLinkText.SetWidth(width_90);
			soundLinkText.SetPadding(5, 10, 10, 10);

            contentLayout = new GSVerticalLayout(YAlign.TOP, XAlign.LEFT);
			contentLayout.AddChild(introInfo);
			contentLayout.AddChild(creatingTablesInfo);
			contentLayout.AddChild(newTableInfo);
			contentLayout.AddChild(oldTableInfo);
			contentLayout.AddChild(playInfo);
			contentLayout.AddChild(playingTablesInfo);
			contentLayout.AddChild(musicText);
			contentLayout.AddChild(musicLinkText);
			contentLayout.AddChild(soundText);
			contentLayout.AddChild(soundLinkText);
            // The view is 50 units shorter than the screen and is centred 25 units below the
            // middle, so it runs from the bottom edge to 50 below the top. With a height of 1280
            // it is 1230 tall, centred at 615, and covers 0 to 1230.
            scrollView = new GSScrollView(layer, contentLayout, screenWidth, screenHeight - 50);
            scrollView.PositionX = halfScreenWidth;
            scrollView.PositionY = halfScreenHeight - 25;
			layer.AddChild(scrollView);

			GSIcon infoIcon = new GSIcon("UI/informacionButtonImage1.png");
			infoIcon.SetPadding(10f,0f,0f,0f);
			infoIcon.Width = 120;
			infoIcon.PositionX = halfScreenWidth;
			// Centring the icon half its padded height below the top puts the edge of its padded
			// box exactly on the top of the screen.
			infoIcon.PositionY = screenHeight - infoIcon.HeightPadded / 2; 

			CCDrawNode drawTop = new CCDrawNode();
			// A white strip as tall as the padded icon spans the top of the screen. It is added
			// after the scroll view at the same z order, so it draws over text that scrolls up
			// beneath the header.
			drawTop.DrawRect(new CCRect(0,   screenHeight - infoIcon.HeightPadded, layer.ContentSize.Width, infoIcon.HeightPadded), new CCColor4F(1,1,1,1));
			layer.AddChild(drawTop, zOrder: 0);
			layer.AddChild(infoIcon, zOrder: 0);




			// back button
			backButton = new GSButton(Layout.VERTICAL, "", " ");
			GSIcon backIcon = new GSIcon("UI/back-button.png")
			{
				Width = 30f,
				Height = 30f,
			};

			backButton.SetIcon(backIcon, IconPos.TOP);
			backButton.SetPadding(20f, 10f, 5f, 5f);
			// Offsetting by half the button's total size from the left and top edges puts its
			// outer box flush in the top-left corner. It is added last, so it draws above the
			// header strip.
			backButton.PositionX = backButton.WidthTotal / 2;
			backButton.PositionY = screenHeight - backButton.HeightTotal / 2;
			layer.AddChild(backButton);

			CreateAllListeners();
        }

		private void CreateAllListeners()
		{
            if (backButton != null)
            {
                backButton.Clicked += (object b, EventArgs d) =>
                {
                // Transition back to whereever we were called from
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
				// The scene does not choose its return target; the game controller decides which
				// scene is the previous one.
				GameController.GoToPreviousScene();
			};

			}
		}



		public override void Update(float dt)
		{
			base.Update(dt);

			// Handle background scrolling
            if (scrollView != null)
            {
				// Forwarding dt here lets the scroll view advance each frame; this relies on the
				// Schedule call in the constructor.
				scrollView.Update(dt);
			}
		}
	}
}
