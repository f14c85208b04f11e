/*
 * Lists where a key object was expanded from, as fixed numeric codes.
 */
namespace Brabenex.Desktop.Stat
{
    public enum KeyObjectExpandedSourceType
    {
        Undetermined = 0,
        Company = 1,
        Activity = 2,
        Search = 3,
        Building = 4,
        Rubric = 5,
        MapSlide = 6,
        MapAd = 7,
        StartupList = 8,
        /// <summary>
        /// The codes are explicit, so new sources must take unused numbers rather than renumber
        /// existing ones.
        /// </summary>
        ManuallyFiltered = 9,
        CompanyRubricNavigator = 10,        
        ChmArticle = 11,
        StartupAd = 12,
        SimilarItem = 13,
        HotItem = 14,
        Favorite = 15,
        Branch = 16
    }
}
