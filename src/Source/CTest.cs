/*
 * Runs a manual test harness for the Android in-app flow. Start builds the enum-to-ID map and
 * creates the service; once init succeeds, every mapped ID is sent as the inventory query. An
 * on-screen button buys the test product, a successful purchase is consumed at once, and a second
 * button sends a consume request directly.
 */
using UnityEngine;
using System.Collections.Generic;


public class InAppTest : MonoBehaviour, IInAppEvents
{
	private const string c_GooglePlayPublicKey	= "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	private IInAppService m_InAppService = null;
	private CProductDictionary m_Products = new CProductDictionary();

	private void Start()
	{
		// The map must be filled before the service is created, because OnInitSucceeded reads it
		// to build the inventory query.
		CreateProductList();
		m_InAppService = new CInAppAndroid( this, c_GooglePlayPublicKey );
	}

	private void OnGUI()
	{
		if ( GUI.Button( new Rect( 10, 10, 60, 60 ), "Test1" ) )
		{
			PurchaseProduct( EInAppProduct.TestProduct1 );
		}

		if ( GUI.Button( new Rect( 110, 10, 160, 60 ), "Test1 - consume" ) )
		{
			// This literal must match the ID registered in CreateProductList.
			m_InAppService.ConsumeProduct( "test_product1" );
		}
	}

	private void PurchaseProduct( EInAppProduct product )
	{		
		// The dictionary indexer throws KeyNotFoundException for an enum value that was never
		// added in CreateProductList.
		string strProduct = m_Products[ product ];
		m_InAppService.PurchaseProduct( strProduct );
	}
	
	// IInAppEvents interface

	public void OnInitSucceeded()
	{
		string[] productValues = new string[ m_Products.Count ];
		m_Products.Values.CopyTo( productValues, 0 );
		m_InAppService.SetInventoryItems( productValues );
	}

	public void OnInitFailed( string msg )
	{
	}

	public void OnProductListReceived( string[] products, string[] purchasedProducts )
	{
	}

	public void OnProductListRequestFailed( string msg )
	{
	}
	
	public void OnPurchaseProductSucceeded( string productID )
	{
		// Each successful test purchase is followed by a consume request for the same product ID.
		m_InAppService.ConsumeProduct( productID );
	}

	public void OnPurchaseProductFailed( string msg )
	{
	}

	public void OnConsumeProductSucceeded( string productID )
	{
	}

	public void OnConsumeProductFailed( string msg )
	{
	}

	//------------------------------------------------------------------
	// Private methods

	private void CreateProductList()
	{
		m_Products.Add( EInAppProduct.TestProduct1, "test_product1" );
	}

	//------------------------------------------------------------------
	// Private classes

	private class CProductDictionary : Dictionary<EInAppProduct,string>
	{
	}
}

public enum EInAppProduct
{
	TestProduct1
}
