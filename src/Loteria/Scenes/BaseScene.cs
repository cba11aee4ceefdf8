/*
 * Base for the game's scenes: it caches the premium flag and stamper from Settings, tracks one
 * open dialog to dismiss on exit or on request, and wraps a caller's work in a dimmed loading
 * overlay drawn on the layer a subclass returns from GetMainLayer.
 */
using System;
using CocosSharp;
using TELSALIA;
using Loteria.Helpers;

namespace Loteria.Scenes
{
    public abstract class BaseScene : CCScene
    {
        public abstract CCLayer GetMainLayer();

        protected bool isPremium;
        protected Stamper stamper;
        protected bool canClose = true;
        protected GSDialog currentDialog;

        public BaseScene(CCGameView gameView) : base(gameView)
        {
			isPremium = Settings.Premium;
			stamper = Settings.Stamper;
		}

        public override void OnEnter()
        {
            base.OnEnter();
            // Re-read on each entry so a scene returned to after a settings change sees the
            // current values rather than those from construction.
            this.isPremium = Settings.Premium;
            this.stamper = Settings.Stamper;
        }

        public override void OnExit()
        {
            base.OnExit();
            // Only the last registered dialog is tracked; it is dismissed here so it does not
            // outlive the scene.
            if (currentDialog != null)
                currentDialog.Dismiss();
        }

        public void RegisterDialog(GSDialog dialog)
        {
            currentDialog = dialog;
        }

        public bool CloseDialog()
        {
            // Returns the dialog's own Dismiss result, or false when no dialog was registered.
            if (currentDialog != null)
                return currentDialog.Dismiss();
            return false;
        }

        public virtual bool ShutdownScene()
        {
            if (!canClose)
                return false;
            return true;
        }

        protected void UseLoadingScreen(Action<Action> fun, bool useBackgroundThread = false)
        {
            CCLayer layer = GetMainLayer();

            CCDrawNode background = new CCDrawNode();
            CCRect rect = new CCRect(0, 0, layer.ContentSize.Width, layer.ContentSize.Height);
            // Alpha 155 of 255 dims the layer without hiding it.
            background.DrawRect(rect, new CCColor4B(0, 0, 0, 155));
            layer.AddChild(background);

            GSLabel loadingLabel = new GSLabel("Loading...");
            loadingLabel.Position = new CCPoint(layer.ContentSize.Width / 2, layer.ContentSize.Height / 2);
            layer.AddChild(loadingLabel);

            // fun must call this once its work is done, or the overlay and label stay on the
            // layer.
            Action endCallback = () =>
            {
                layer.RemoveChild(background, true);
                layer.RemoveChild(loadingLabel, true);
            };

            if (useBackgroundThread)
            {
                // fun, and endCallback if fun calls it, then run on a thread-pool thread rather
                // than the caller's.
                System.Threading.Tasks.Task.Run(() =>
                {
                    fun(endCallback);
                });
            }
            else
            {
                fun(endCallback);
            }
        }

        public static bool SceneDataLoaded()
        {
            return false;
        }
        public static void PreloadSceneData(CCGameView gameView)
        {
        }
    }
}
