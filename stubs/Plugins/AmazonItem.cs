// Stand-in for the Amazon billing plug-in's AmazonItem (an item offered by the store; the game only lists them).
public class AmazonItem
{
}
