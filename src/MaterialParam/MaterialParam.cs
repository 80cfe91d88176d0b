/*
 * MaterialPowerParam gives id the value 0 and name the value 1.
 */
namespace MaterialParam
{
	public enum MaterialPowerParam : int
	{
		id = 0,
		name = 1,
	}
}
