/*
 * Internal enum of five named states, numbered 0 to 4 by declaration order.
 */
namespace LitJson
{
	internal enum Condition {
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
