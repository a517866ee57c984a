using System.Collections.Generic;

namespace TrackIt.Core.Localization
{
    /// <summary>
    /// A list of languages.
    /// </summary>
    public class LanguageDetailCollection : List<LanguageDetail>
    {
    }
}
