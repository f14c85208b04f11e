/*
 * Holds a rubric category with its id, name, keywords and list of rubrics; equality through the
 * interface compares references, so equal-looking categories stay distinct.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using Brabenex.Model.Data.Entities;

    public class RubricCategory : IRubricCategory
    {
        public int CategoryId { get; set; }
        public string Name { get; set; }
        public IList<IRubric> Rubrics { get; set; }
        public string Keywords { get; set; }

        #region Implementation of IRubricCategory

        bool IEquatable<IRubricCategory>.Equals(IRubricCategory other)
        {
            return this == other;
        }

        #endregion
    }
}
