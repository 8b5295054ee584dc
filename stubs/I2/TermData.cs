// Stand-in for I2 Localization (I2.Loc): TermData, one entry of the terms table.
// This is a stand-in written for the plain .NET build.
namespace I2.Loc
{
    public class TermData
    {
        public string Term;
        /// <summary>The text in each language of the table; here English only.</summary>
        public string[] Languages;
    }
}
