// Stand-in for the Amazon billing plug-in's AmazonReceipt (a purchase the store reports).
public class AmazonReceipt
{
	public string sku;
}
