/*
 * Pairs a rubric with an index; Equals compares references only, so two instances with equal Index
 * and Rubric are not equal.
 */
using System;

namespace Brabenex.Model.Data.Entities.SampleData
{
    public class CompanyRubric : ICompanyRubric, IEquatable<ICompanyRubric>
    {
        #region ICompanyRubric Members

        public int Index { get; set; }

        public IRubric Rubric { get; set; }

        #endregion

        #region IEquatable<ICompanyRubric> Members

        public bool Equals(ICompanyRubric other)
        {
            return this == other;
        }

        #endregion
    }
}
