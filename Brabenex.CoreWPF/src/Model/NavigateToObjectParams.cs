/*
 * Decides from a startup ad what a click on it should open: a company, an activity, a link or
 * nothing. The choice is made once in the constructor and is exposed through read-only properties.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model
{
    public enum NavigateToObjectType { None, Company, Activity, Url }
        
    public class NavigateToObjectParams
    {
        public NavigateToObjectType ObjectType { get; private set; }

        public int ObjectId { get; private set; }

        public string Url { get; private set; }

        public NavigateToObjectParams(IStartupAd startupAd)
        {
            // Checks run in priority order. An ad with both ids set counts as a company, and Url
            // is looked at only when neither id is set.
            if (startupAd.CompanyId.HasValue)
            {
                this.ObjectType = NavigateToObjectType.Company;
                this.ObjectId = startupAd.CompanyId.Value;
            }
            else if (startupAd.ActivityId.HasValue)
            {
                this.ObjectType = NavigateToObjectType.Activity;
                this.ObjectId = startupAd.ActivityId.Value;                              
            }
            else if (!string.IsNullOrEmpty(startupAd.Url))
            {
                this.ObjectType = NavigateToObjectType.Url;
                this.Url = startupAd.Url;
            }
            else
            {
                // ObjectId stays 0 and Url stays null in this case.
                this.ObjectType = NavigateToObjectType.None;
            }
        }
    }
}
