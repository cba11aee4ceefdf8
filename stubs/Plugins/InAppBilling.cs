// Stand-in for Plugin.InAppBilling (v1 API): no store; purchases come back not made unless a test sets AnswerPaid.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
	public enum ItemType { InAppPurchase, Subscription }

	public enum PurchaseState { Purchased, Canceled }

	public class InAppBillingPurchase
	{
		public string ProductId { get; set; }
		public PurchaseState State { get; set; }
	}

	public interface IInAppBilling
	{
		Task<bool> ConnectAsync();
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);
		Task DisconnectAsync();
	}
}

namespace Plugin.InAppBilling
{
	public static class CrossInAppBilling
	{
		public static IInAppBilling Current { get; } = new InAppBillingImplementation();
	}

	public class InAppBillingImplementation : IInAppBilling
	{
		public static bool AnswerPaid { get; set; }

		/// <summary>
		/// The body is empty here; in the plugin, this passes the store's activity result on to the
		/// pending purchase.
		/// </summary>
		public static void HandleActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		/// <summary>
		/// Always true here, since there is no store to reach.
		/// </summary>
		public Task<bool> ConnectAsync()
		{
			Console.WriteLine("billing: connect");
			return Task.FromResult(true);
		}

		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
		{
			Console.WriteLine("billing: purchase " + productId + " -> " + (AnswerPaid ? "purchased" : "not made"));
			return Task.FromResult(AnswerPaid ? new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Purchased } : null);
		}

		public Task DisconnectAsync()
		{
			Console.WriteLine("billing: disconnect");
			return Task.CompletedTask;
		}
	}
}
