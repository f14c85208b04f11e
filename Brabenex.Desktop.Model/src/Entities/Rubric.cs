/*
 * Holds a rubric within a category and exposes, through the named interface, only the last segment
 * of its slash-separated name.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using Brabenex.Model.Data;
    using Brabenex.Model.Data.Entities;

    public class Rubric : IRubric
    {
        #region Implementation of IRubric

        public int RubricId { get; set; }
        public string Name { get; set; }
        public IRubricCategory Category { get; set; }
        public IList<ICompany> Companies { get; set; }
        public string Keywords { get; set; }

        bool IEquatable<IRubric>.Equals(IRubric other)
        {
            return this == other;
        }

        #endregion

        public string LeafName
        {
            get
            {
                // For "A/B/C" this yields "C"; without a slash the whole name is returned, and a
                // trailing slash gives an empty string.
                int index = Name.LastIndexOf('/');
                return index < 0 ? Name : Name.Substring(index + 1);
            }
        }

        string INamed.Name
        {
            get { return LeafName;}
        }
    }
}
