
/// <summary>
/// An implementation of the IInAppService interface that produces no sideffect.
/// </summary>
public class CInAppNull : IInAppService
{
	private IInAppEvents m_Events = null;

    public CInAppNull(IInAppEvents events)
    {
		m_Events = events;
	}

    /// <summary>
    /// Kept private so no instance exists without an events target.
    /// </summary>
    private CInAppNull() { }

    public void SetInventoryItems(string[] productIDs)
    {
		m_Events.OnProductListReceived(productIDs, null);
	}

    public string GetProductPrice(string productID)
    {
		// No price is ever known; callers get an empty string.
		return string.Empty;
	}

    public void PurchaseProduct(string productID)
    {
		m_Events.OnPurchaseProductSucceeded(productID);
	}

    public void ConsumeProduct(string productID)
    {
		m_Events.OnConsumeProductSucceeded(productID);
	}

	public void Unbind()
	{
	}
}
