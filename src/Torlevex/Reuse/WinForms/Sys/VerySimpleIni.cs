namespace Torlevex.Reuse.WinForms.Sys
{
    /// <summary>
    /// A delegate that contains two integer values not necessarily in any order.
    /// </summary>
    /// <param name="firstValue">The first integer value.</param>
    /// <param name="secondValue">The second integer value.</param>
    public delegate void IntPairAction(int firstValue, int secondValue);
}
