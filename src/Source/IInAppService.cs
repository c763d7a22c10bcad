/// <summary>
/// An in-app purchase service (CInAppAndroid over Google Play billing, CInAppNull).
/// Results come back through the IInAppEvents given to the service.
/// </summary>
public interface IInAppService
{
	void SetInventoryItems( string[] productIDs );
	string GetProductPrice( string productID );
	void PurchaseProduct( string productID );
	void ConsumeProduct( string productID );
	void Unbind();
}
