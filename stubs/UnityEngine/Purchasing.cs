// Stand-in for Unity's UnityEngine.Purchasing (and UnityEngine.Purchasing.Extension): the billing service answers unpaid; initialisation fails with PurchasingUnavailable, so no store controller is ever handed out.
using System;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { }

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public bool availableToPurchase { get; }
	}

	public abstract class ProductCollection
	{
		public abstract Product WithStoreSpecificID(string id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
	}

	// Store-specific product ids, keyed by store name (no store reads them here).
	public class IDs
	{
		public void Add(string id, params string[] stores) { }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { return this; }
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// The failure is reported inside Initialize, before it returns, whereas Unity calls
			// the listener back later and calls OnInitialized when the store is ready.
			listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
		}
	}
}
