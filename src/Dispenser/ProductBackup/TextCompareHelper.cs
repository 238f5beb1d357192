/*
 * Wraps DiffPlex's side-by-side builder to compare two texts, ignoring whitespace but not case.
 */
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;

namespace Garretor.Dispenser.ProductBackup
{
    public static class TextCompareHelper
    {
        public static SideBySideDiffModel Compare(string before,string after)
        {
            return SideBySideDiffBuilder.Diff(before, after, true, false);
        }
    }
}
