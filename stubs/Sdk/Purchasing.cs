// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows every added product and never takes money unless a test says so.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class StandardPurchasingModule
	{
		/// <summary>Test hook: while true, InitiatePurchase pays and calls ProcessPurchase; otherwise it fails with PaymentDeclined. Only tests set it.</summary>
		public static bool PayNextPurchases;
		/// <summary>Test hook: store metadata by product id; ids missing here get "USD" 0.</summary>
		public static readonly Dictionary<string, ProductMetadata> Catalogue = new Dictionary<string, ProductMetadata>();
		/// <summary>Test hook: every product passed to ConfirmPendingPurchase (or finished by ProcessPurchase returning Complete), in order.</summary>
		public static readonly List<Product> ConfirmedPurchases = new List<Product>();
		/// <summary>Test hook: paid products not confirmed yet; as the real store does, each new store delivers them to ProcessPurchase again after OnInitialized.</summary>
		public static readonly List<Product> PendingPurchases = new List<Product>();

		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		/// <summary>
		/// The module argument is ignored in this stub, unlike Unity IAP, where the builder takes
		/// its store configuration from the module it is given.
		/// </summary>
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!products.Any(p => p.id == id)) products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public static class UnityPurchasing
	{
		/// <summary>Answers at once: listener.OnInitialized with one Product per added id.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = builder.products.Select(d => new Product(d, StandardPurchasingModule.Catalogue.TryGetValue(d.id, out var m) ? m
				: new ProductMetadata("$0.00", d.id, "", "USD", 0m))).ToArray();
			var store = new Store(listener, new ProductCollection(products));
			Debug.Log("Purchasing: store initialised with " + products.Length + " products");
			listener.OnInitialized(store, store);
			foreach (var p in StandardPurchasingModule.PendingPurchases.ToArray()) store.Process(p);
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		public ProductCollection products { get; }
		public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		public void InitiatePurchase(Product product)
		{
			if (product == null || !StandardPurchasingModule.PayNextPurchases)
			{
				Debug.Log("Purchasing: " + product?.definition.id + " not paid");
				listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
				return;
			}
			// The receipt has the Store, TransactionID and Payload fields of a Unity IAP receipt,
			// but its Payload is just the product id, not data from a real store.
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"" + product.definition.id + "\"}";
			Debug.Log("Purchasing: " + product.definition.id + " paid");
			Process(product);
		}
		internal void Process(Product product)
		{
			if (!StandardPurchasingModule.PendingPurchases.Contains(product)) StandardPurchasingModule.PendingPurchases.Add(product);
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) ConfirmPendingPurchase(product);
		}
		public void ConfirmPendingPurchase(Product product)
		{
			StandardPurchasingModule.PendingPurchases.Remove(product);
			Debug.Log("Purchasing: confirmed " + product?.definition.id);
			StandardPurchasingModule.ConfirmedPurchases.Add(product);
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("Purchasing: restoring transactions is not supported here");
			// This stub always reports failure and replays nothing, unlike Unity IAP's Apple
			// extension, which passes restored purchases back through ProcessPurchase and reports
			// success.
			callback(false);
		}
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string isoCurrencyCode { get; }
		public decimal localizedPrice { get; }
		/// <summary>
		/// The title and description are dropped in this stub, unlike Unity IAP, whose
		/// ProductMetadata also exposes localizedTitle and localizedDescription.
		/// </summary>
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Every product can be bought in this stub, unlike Unity IAP, where this depends on what
		/// the store reports for the product.
		/// </summary>
		public bool availableToPurchase { get; } = true;
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(Product[] all) { this.all = all; }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}
}
