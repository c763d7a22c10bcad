/// <summary>
/// Receiver of the results of an IInAppService (e.g. InAppTest).
/// </summary>
public interface IInAppEvents
{
	void OnInitSucceeded();
	void OnInitFailed( string msg );
	void OnProductListReceived( string[] products, string[] purchasedProducts );
	void OnProductListRequestFailed( string msg );
	void OnPurchaseProductSucceeded( string productID );
	void OnPurchaseProductFailed( string msg );
	void OnConsumeProductSucceeded( string productID );
	void OnConsumeProductFailed( string msg );
}
