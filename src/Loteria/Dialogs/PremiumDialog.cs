/*
 * Shows a prompt to remove ads and, when Comprar is pressed, runs the store purchase without
 * blocking: connect, buy the premium product, then disconnect. The result is reduced to a single
 * flag. Back on the main thread the dialog closes, and then either Settings.Premium is set and the
 * banner is hidden, or a failure toast is shown. The start of the purchase and its outcome are
 * each sent as analytics events.
 */
using System;
using CocosSharp;
using TELSALIA;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Loteria.Helpers;
using Loteria.Interfaces;

namespace Loteria.Dialogs
{
    /// <summary>
    /// Offers removing the ads with an in-app purchase. Only a purchase that comes back purchased
    /// makes the player premium; anything else leaves everything as it was.
    /// </summary>
    class PremiumDialog : GSDialog
    {
        public PremiumDialog(CCScene scene, CCLayer layer) : base(scene, layer, 0.8f, 0, XAlign.CENTER)
        {
            SetBackgroundOverlay(0, 0, 0, 160);
            SetDialogBackground(new GSThreePatch(Layout.VERTICAL, "UI/toast-top.png", "UI/toast-middle.png", "UI/toast-bottom.png"));
            SetPadding(0.05f);

            AddTitle(new GSLabel("Quitar Anuncios", 0) { Color = CCColor3B.Blue });

            GSVerticalLayout contentLayout = new GSVerticalLayout(YAlign.TOP, XAlign.CENTER);
            GSLabel messageLabel = new GSLabel("Compra la version Premium y juega sin anuncios.", 0) { Color = CCColor3B.Black, TextAlignment = CCTextAlignment.Center };
            // The message wraps at 70 percent of the layer width, which is 756 units on a
            // 1080-wide layer.
            messageLabel.SetWidth(layer.ContentSize.Width * 0.7f);
            messageLabel.SetVerticalPadding(10);
            GSButton buyButton = new GSButton("UI/blue_button.png", "Comprar");
            buyButton.SetPadding(5);
            GSButton noButton = new GSButton("UI/blue_button.png", "No");
            noButton.SetPadding(5);

            GSHorizontalLayout buttonLayout = new GSHorizontalLayout(XAlign.LEFT);
            buttonLayout.AddChild(noButton);
            buttonLayout.AddChild(buyButton);
            contentLayout.AddChild(messageLabel);
            contentLayout.AddChild(buttonLayout);
            AddContent(contentLayout);

            buyButton.Clicked += delegate
            {
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                BuyPremium();
            };
            noButton.Clicked += delegate
            {
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                Dismiss();
            };
        }

        /// <summary>
        /// Nothing awaits this method. The click handler gets control back at the first await, and
        /// the rest runs as each billing call completes.
        /// </summary>
        private async void BuyPremium()
        {
            Logger.Track_App_Event(GAEventCategory.IAPEvents, "Premium Purchase Started");
            // The flag starts false, so several cases all end in the not-completed branch: a
            // refused connection, a null purchase, a purchase in any other state, or an exception.
            bool purchased = false;
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                if (await billing.ConnectAsync())
                {
                    // The product is requested as a one-time in-app item, not a subscription.
                    InAppBillingPurchase purchase = await billing.PurchaseAsync(Configuration.PREMIUM_PRODUCT_ID, ItemType.InAppPurchase, "premium");
                    purchased = purchase != null && purchase.State == PurchaseState.Purchased;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, marked non-fatal, and the exception goes no further,
                // so the flow continues to the result.
                Logger.Track_App_Exception(e.Message, false);
            }
            finally
            {
                // This runs on every path, including after a refused connection or an exception
                // from the purchase.
                await billing.DisconnectAsync();
            }

            // The awaits may end off the game thread, so the interface is changed on the main
            // thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // The dialog closes in both outcomes before the result is applied.
                Dismiss();
                if (purchased)
                {
                    // Settings.Premium rewrites settings.txt once Settings.Init has run, so the
                    // premium state is kept across restarts.
                    Settings.Premium = true;
                    GameController.HideBannerAd();
                    Logger.Track_App_Event(GAEventCategory.IAPEvents, "Premium Purchased");
                }
                else
                {
                    Logger.Track_App_Event(GAEventCategory.IAPEvents, "Premium Purchase Not Completed");
                    GSToast toast = new GSToast(scene, layer, 3f, "La compra no se completo");
                    toast.Show(Direction.BOTTOM, AnimEffect.EASEOUT);
                }
            });
        }
    }
}
