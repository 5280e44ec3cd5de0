// Stand-in for the billing plug-in's PurchasableItem (Unibill): one product of the store.

public class PurchasableItem
{
	public string	Id;
	public string	name;

	internal int	purchaseCount;

	public PurchasableItem(string id, string name)
	{
		Id			= id;
		this.name	= name;
	}

	public override string ToString()
	{
		return Id;
	}
}
