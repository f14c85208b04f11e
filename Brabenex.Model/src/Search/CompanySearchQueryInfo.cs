/*
 * Describes a company search query as a kind plus a payload whose type depends on that kind, with
 * value equality and a readable label built from the payload. CompaniesQueryData is the payload
 * for text queries. CompanySearchResultEventArgs carries a query with its resulting companies.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Search
{
    using Brabenex.Model.Data.Entities;

    public class CompaniesQueryData
    {
        public String Text { get; set; }
        public IEnumerable<ICompany> Companies { get; set; }
    }

    /// <summary>
    /// Реализует информацию о запросе поиска организаций
    /// </summary>
    public class CompanySearchQueryInfo
    {
        public CompanySearchQueryType Type { get; private set; }
        /// <summary>
        /// Payload whose runtime type must match Type: a string for Phone, CompaniesQueryData for
        /// Text, the matching entity otherwise; Start and Auto never read it.
        /// </summary>
        public object Data { get; private set; }
        public SearchQueryRefererInfo RefererInfo { get; private set; }

        /// <summary>
        /// Equal when kind, payload and referer are equal; payload and referer go through
        /// object.Equals, so two nulls count as equal and otherwise the payload type's own Equals
        /// decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            CompanySearchQueryInfo other = obj as CompanySearchQueryInfo;

            if (ReferenceEquals(this, other))
                return true;

            if (other == null)
                return false;

            return Type == other.Type && Equals(Data, other.Data) && Equals(RefererInfo, other.RefererInfo);
        }

        /// <summary>
        /// Hashes the same three values Equals compares, so equal queries get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeBuilder.Build(Type, Data, RefererInfo);
        }

        /// <summary>
        /// A null referer becomes SearchQueryRefererInfo.Default, so a query built without one
        /// equals one built with Default explicitly.
        /// </summary>
        public CompanySearchQueryInfo(CompanySearchQueryType type, object data, SearchQueryRefererInfo refererInfo = null)
        {
            Type = type;
            Data = data;
            RefererInfo = refererInfo ?? SearchQueryRefererInfo.Default;
        }

        /// <summary>
        /// Casts Data by Type to read a display name, so Data has to carry the type named in each
        /// case; unlisted kinds give an empty string.
        /// </summary>
        public override string ToString()
        {
            switch (Type)
            {
                case CompanySearchQueryType.Address:
                    return "Адрес: " + (Data as IAddress).Value;
                case CompanySearchQueryType.Phone:
                    return "Телефон: " + (string)Data;
                case CompanySearchQueryType.Rubric:
                    return "Рубрика: " + (Data as IRubric).Name;
                case CompanySearchQueryType.Street:
                    return "Улица: " + (Data as IStreet).Name;
                case CompanySearchQueryType.Building:
                    return "Здание: " + (Data as IBuilding).BestDisplayId;
                case CompanySearchQueryType.Company:
                    return "Организация: " + (Data as ICompany).Name;
                case CompanySearchQueryType.CompanyOffice:
                    return "Организация: " + (Data as ICompanyOffice).Company.Name;
                case CompanySearchQueryType.Text:
                    return "Поиск: " + (Data as CompaniesQueryData).Text;
                case CompanySearchQueryType.Start:
                    return "Начальное состояние";
                case CompanySearchQueryType.Auto:
                    return "Категория: Авто";
                default:
                    return "";
            }
        }
    }

    public class CompanySearchResultEventArgs : EventArgs
    {
        public CompanySearchResultEventArgs(CompanySearchQueryInfo query, IEnumerable<ICompany> companies, bool activateCompaniesNavigator)
        {
            Query = query;
            Companies = companies;
            ActivateCompaniesNavigator = activateCompaniesNavigator;
        }

        public CompanySearchQueryInfo Query { get; private set; }
        public IEnumerable<ICompany> Companies { get; private set; }

        public bool ActivateCompaniesNavigator { get; private set; }
    }
}
