/*
 * Places a company in a rubric at a given Index; equality is reference identity, so two links with
 * the same company, rubric and index are not equal.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class CompanyRubric : ICompanyRubric
    {
        public int Index { get; set; }
        public ICompany Company { get; set; }
        public IRubric Rubric { get; set; }

        #region Interface implementations
        public bool Equals(ICompanyRubric other)
        {
            return this == other;
        }
        #endregion
    }
}
