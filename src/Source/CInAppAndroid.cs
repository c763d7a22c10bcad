/*
 * Adapts the Google in-app billing plugin to the IInAppService interface and forwards the plugin's
 * events to an IInAppEvents listener. The constructor stores the listener, subscribes to the
 * static GoogleIABManager events and starts GoogleIAB with the licence key. Every request method
 * does nothing until the billingSupportedEvent handler sets m_BillingSupported. A successful
 * inventory query caches the purchase and SKU lists, and GetProductPrice is answered from that
 * cache. Callers therefore go through init, then SetInventoryItems, then price lookups and
 * purchases.
 */
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------------------
public class CInAppAndroid : IInAppService
{
	// Constructors
	public CInAppAndroid( IInAppEvents events, string licenceKey )
	{
		// The listener is assigned before Init so that any billing event raised by initialisation
		// already has a target.
		m_Events = events;
		Init( licenceKey );
	}

	/// <summary>
	/// The hidden parameterless constructor means that instances can only be created with a
	/// listener and a key.
	/// </summary>
	private CInAppAndroid() {}
	
	//---------------------------------------------------------------------------
	// Public methods
	
	public void SetInventoryItems( string[] productIDs )
	{
		if ( !m_BillingSupported )
		{
			return;
		}

		// The result arrives asynchronously through Event_QueryInventorySucceeded or
		// Event_QueryInventoryFailed.
		GoogleIAB.queryInventory( productIDs );
	}

	/// <summary>
	/// This does a linear search of the SKU list cached by the last successful inventory query and
	/// returns the first productId match; it returns an empty string when billing is unsupported or
	/// no SKU matches.
	/// </summary>
	public string GetProductPrice( string productID )
	{
		if ( !m_BillingSupported )
		{
			return string.Empty;
		}

		Debug.Log( "CInAppAndroid::GetProductPrice() - requested productID: " + productID );
		foreach ( GoogleSkuInfo skuInfo in m_SkuInfos )
		{
			Debug.Log( "CInAppAndroid::GetProductPrice() - " + skuInfo.productId + ":" + skuInfo.price );

			if ( skuInfo.productId == productID )
			{
				return skuInfo.price;
			}
		}
		return string.Empty;
	}

	public void PurchaseProduct( string productID )
	{
		if ( !m_BillingSupported )
		{
			return;
		}

		GoogleIAB.purchaseProduct( productID );
	}

	public void ConsumeProduct( string productID )
	{
		if ( !m_BillingSupported )
		{
			return;
		}

		GoogleIAB.consumeProduct( productID );
	}

	public void Unbind()
	{
		Debug.Log( "CInAppAndroid::Unbind()" );
		if ( !m_BillingSupported )
		{
			return;
		}

		// Only the service binding is released; the static event subscriptions made in Init stay
		// attached.
		GoogleIAB.unbindService();
	}

	//---------------------------------------------------------------------------
	// Private methods

	private void Init( string licenceKey )
	{
		// The static flag makes the subscriptions happen once per process, and those handlers stay
		// bound to the instance that ran this first, so later instances do not receive the events.
		// GoogleIAB.init still runs on every call.
		if ( !s_EventsInited )
		{
			s_EventsInited = true;
			GoogleIABManager.billingNotSupportedEvent += Event_BillingNotSupported;
			GoogleIABManager.billingSupportedEvent += Event_BillingSupported;
			GoogleIABManager.queryInventorySucceededEvent += Event_QueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent += Event_QueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += Event_PurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseSucceededEvent += Event_PurchaseSucceeded;
			GoogleIABManager.purchaseFailedEvent += Event_PurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += Event_ConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent += Event_ConsumePurchaseFailed;
		}
		GoogleIAB.init( licenceKey );
	}

	private string[] GetPurchaseableProductIDs()
	{
		// The order of the SKU list is kept, and the array is rebuilt on each call from the latest
		// cached list.
		string[] productIDs = new string[ m_SkuInfos.Count ];
		for ( int i = 0; i < m_SkuInfos.Count; ++i )
		{
			productIDs[i] = m_SkuInfos[i].productId;
		}
		return productIDs;
	}

	private string[] GetPurchasedProductIDs()
	{
		string[] productIDs = new string[ m_PurchasesDone.Count ];
		for ( int i = 0; i < m_PurchasesDone.Count; ++i )
		{
			productIDs[i] = m_PurchasesDone[i].productId;
		}
		return productIDs;
	}

	//---------------------------------------------------------------------------
	// Event listeners

	void Event_BillingSupported()
	{
		Debug.Log( "CInAppAndroid - Billing supported" );
		m_BillingSupported = true;
		m_Events.OnInitSucceeded();
	}

	void Event_BillingNotSupported( string msg )
	{
		Debug.Log( "CInAppAndroid - Billing not supported: " + msg );
		m_BillingSupported = false;
		m_Events.OnInitFailed( msg );
	}

	void Event_QueryInventorySucceeded( List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos )
	{
		Debug.Log( "CInAppAndroid - QueryInventorySucceeded" );
		// Both caches are replaced before the ID arrays are built, so the listener sees exactly
		// this query's results.
		m_PurchasesDone = purchases;
		m_SkuInfos = skuInfos;
		m_Events.OnProductListReceived( GetPurchaseableProductIDs(), GetPurchasedProductIDs() );
	}

	void Event_QueryInventoryFailed( string msg )
	{
		Debug.Log( "CInAppAndroid - QueryInventoryFailed: " + msg );
		m_Events.OnProductListRequestFailed( msg );
	}

	void Event_PurchaseCompleteAwaitingVerification( string msg1, string msg2 )
	{
		// This is logged only and not forwarded; the listener hears about the purchase only when
		// the plugin raises purchaseSucceededEvent.
		Debug.Log( "CInAppAndroid - PurchaseCompleteAwaitingVerification: " + msg1 + ", " + msg2 );
	}

	void Event_PurchaseSucceeded( GooglePurchase purchase )
	{
		Debug.Log( "CInAppAndroid - PurchaseSucceeded: " + purchase.productId );
		m_Events.OnPurchaseProductSucceeded( purchase.productId );
	}

	void Event_PurchaseFailed( string msg )
	{
		Debug.Log( "CInAppAndroid - PurchaseFailed: " + msg );
		m_Events.OnPurchaseProductFailed( msg );
	}

	void Event_ConsumePurchaseSucceeded( GooglePurchase purchase )
	{
		Debug.Log( "CInAppAndroid - ConsumePurchaseSucceeded: " + purchase.productId );
		m_Events.OnConsumeProductSucceeded( purchase.productId );
	}

	void Event_ConsumePurchaseFailed( string msg )
	{
		Debug.Log( "CInAppAndroid - ConsumePurchaseFailed: " + msg );
		m_Events.OnConsumeProductFailed( msg );
	}

	//---------------------------------------------------------------------------
	// Private members
	private static bool s_EventsInited = false;
	/// <summary>
	/// This starts false, so every request method is a no-op until the plugin reports that billing
	/// is supported.
	/// </summary>
	private bool m_BillingSupported = false;
	private List<GooglePurchase> m_PurchasesDone = null;
	private List<GoogleSkuInfo> m_SkuInfos = null;
	private IInAppEvents m_Events = null;
}
