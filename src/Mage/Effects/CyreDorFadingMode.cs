/*
 * How a screen fade runs: Out darkens, OutContinued darkens from the current alpha, In clears.
 */
namespace Mage.Effects
{
	public enum CyreDorFadingMode { None, Out, OutContinued, In }
}
