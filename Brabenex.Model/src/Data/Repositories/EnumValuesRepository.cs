/*
 * Caches, for an enum type, a map from each value to its DescriptionAttribute text, or to its name
 * when it has none.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq.Expressions;

using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
    public static class EnumValuesRepository<T>
    {
        /// <summary>
        /// Each closed EnumValuesRepository&lt;T&gt; has its own static field, so this dictionary
        /// only ever holds the entry for its own T.
        /// </summary>
        private static Dictionary<Type, Dictionary<T, string>> enumDictionaries = new Dictionary<Type, Dictionary<T, string>>();

        private static string GetDescription(T value)
        {
            var attr = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            // GetCustomAttributes returns an empty array when the field has no
            // DescriptionAttribute, so the name is used.
            return (attr.Length == 0) ? value.ToString() : attr[0].Description;
        }

        public static IDictionary<T, string> ValuesDictionary {
            get {
                if (!enumDictionaries.ContainsKey(typeof(T))) {
                    var dict = new Dictionary<T, string>();
                    // A T that is not an enum makes Enum.GetValues throw ArgumentException.
                    foreach (T value in Enum.GetValues(typeof(T))) {
                        dict.Add(value, GetDescription(value));
                    }
                    enumDictionaries.Add(typeof(T), dict);
                }
                return enumDictionaries[typeof(T)];
            }
        }
    }

    public static class EnumValuesRepository
    {
        /// <summary>
        /// Filled once, when the class is initialized.
        /// </summary>
        public static IDictionary<ContactType, string> ContactTypes = EnumValuesRepository<ContactType>.ValuesDictionary;
    }
}
