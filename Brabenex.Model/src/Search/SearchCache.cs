/*
 * Builds an in-memory index of lowercase words for rubrics, activity rubrics, streets, addresses,
 * routes, named buildings, activities, companies and stop names, pairing each word with a weight.
 * Build opens one data session and clears every collection. It then walks each repository, splits
 * names, keywords and contact values into words through ExtractWords, and stores one word list per
 * object. IsBuilt is false while Build runs and turns true only after every collection is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data;

namespace Brabenex.Model.Search
{
	internal class SearchCache
	{
		/// <summary>
		/// A word paired with a weight. Equality and hashing use both fields, so the same word with
		/// two different weights counts as two distinct entries under Distinct.
		/// </summary>
		internal class RelString
		{
			public readonly string Str;
			public readonly double Rel;

			public RelString(string str, double rel = 1)
			{
				Str = str;
				Rel = rel;
			}

			/// <summary>
			/// XORs the string and double hashes so equal pairs hash alike. Str must be non-null,
			/// and ExtractWords never yields null.
			/// </summary>
			public override int GetHashCode()
			{
				return Str.GetHashCode() ^ Rel.GetHashCode();
			}

			/// <summary>
			/// True for the same instance, or for another RelString with an equal weight and an
			/// ordinal-equal word. Any other object type gives false.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (ReferenceEquals(this, obj))
					return true;
				var rs = obj as RelString;
				if (rs == null)
					return false;
				return rs != null && Rel == rs.Rel && Str == rs.Str;
			}

		}

		IList<KeyValuePair<IRubric, IList<RelString>>> allRubricsStrings;
		IList<KeyValuePair<IActivityRubric, IList<RelString>>> allActRubricsStrings;
		IList<KeyValuePair<IRubric, IList<RelString>>> compRubricsStrings;
		IList<KeyValuePair<IStreet, IList<RelString>>> streetsStrings;
		IList<KeyValuePair<IAddress, IList<RelString>>> addressesStrings;
		IList<KeyValuePair<IBuilding, IList<RelString>>> buildingsStrings;
		IList<KeyValuePair<ICompany, IList<RelString>>> companiesStrings;
		IList<KeyValuePair<PTStopsWithName, IList<RelString>>> stopsStrings;
		IList<KeyValuePair<IActivity, IList<RelString>>> activitiesStrings;
		IList<KeyValuePair<IPTRouteMaster, IList<RelString>>> routeStrings;

		/// <summary>
		/// Keyed by activity rubric, so Build's Add throws ArgumentException if the repository
		/// yields the same rubric twice under its equality.
		/// </summary>
		Dictionary<IActivityRubric, IList<RelString>> actRubricsStrings;
		bool isBuilt = false;
		IDataService dataService;

		/// <summary>
		/// Only stores the data service and creates empty collections; nothing is loaded until
		/// Build runs.
		/// </summary>
		public SearchCache(IDataService dataService)
		{
			this.dataService = dataService;
			allRubricsStrings = new List<KeyValuePair<IRubric, IList<RelString>>>();
			allActRubricsStrings = new List<KeyValuePair<IActivityRubric, IList<RelString>>>();
			compRubricsStrings = new List<KeyValuePair<IRubric, IList<RelString>>>();
			streetsStrings = new List<KeyValuePair<IStreet, IList<RelString>>>();
			addressesStrings = new List<KeyValuePair<IAddress, IList<RelString>>>();
			buildingsStrings = new List<KeyValuePair<IBuilding, IList<RelString>>>();
			companiesStrings = new List<KeyValuePair<ICompany, IList<RelString>>>();
			stopsStrings = new List<KeyValuePair<PTStopsWithName, IList<RelString>>>();
			activitiesStrings = new List<KeyValuePair<IActivity, IList<RelString>>>();
			actRubricsStrings = new Dictionary<IActivityRubric, IList<RelString>>();
			routeStrings = new List<KeyValuePair<IPTRouteMaster, IList<RelString>>>();
		}
		public IEnumerable<KeyValuePair<IRubric, IList<RelString>>> AllRubricsStrings
		{
			get { return allRubricsStrings; }
		}
		public IEnumerable<KeyValuePair<IActivityRubric, IList<RelString>>> AllActRubricsStrings
		{
			get { return allActRubricsStrings; }
		}
		public IEnumerable<KeyValuePair<IRubric, IList<RelString>>> CompRubricsStrings
		{
			get { return compRubricsStrings; }
		}
		public Dictionary<IActivityRubric, IList<RelString>> ActRubricsStrings
		{
			get { return actRubricsStrings; }
		}
		public IEnumerable<KeyValuePair<IStreet, IList<RelString>>> StreetsStrings
		{
			get { return streetsStrings; }
		}
		public IEnumerable<KeyValuePair<IAddress, IList<RelString>>> AddressesStrings
		{
			get { return addressesStrings; }
		}
		public IEnumerable<KeyValuePair<IBuilding, IList<RelString>>> BuildingsStrings
		{
			get { return buildingsStrings; }
		}
		public IEnumerable<KeyValuePair<ICompany, IList<RelString>>> CompaniesStrings
		{
			get { return companiesStrings; }
		}
		public IEnumerable<KeyValuePair<PTStopsWithName, IList<RelString>>> PTStopsStrings
		{
			get { return stopsStrings; }
		}
		public IEnumerable<KeyValuePair<IActivity, IList<RelString>>> ActivitiesStrings
		{
			get { return activitiesStrings; }
		}
		public IEnumerable<KeyValuePair<IPTRouteMaster, IList<RelString>>> RouteStrings
		{
			get { return routeStrings; }
		}
		/// <summary>
		/// The setter changes only the flag and leaves the collections as they are. Build neither
		/// reads the flag nor skips work when it is true.
		/// </summary>
		public bool IsBuilt
		{
			get { return isBuilt; }
			set { isBuilt = value; }
		}


		/// <summary>
		/// Rebuilds from scratch on each call. isBuilt is lowered first and raised only after the
		/// last loop, so an exception from a repository leaves it false with partly filled
		/// collections.
		/// </summary>
		public void Build()
		{
			this.isBuilt = false;
			this.allRubricsStrings.Clear();
			this.compRubricsStrings.Clear();
			this.streetsStrings.Clear();
			this.addressesStrings.Clear();
			this.buildingsStrings.Clear();
			this.companiesStrings.Clear();
			this.stopsStrings.Clear();
			this.allActRubricsStrings.Clear();
			this.activitiesStrings.Clear();
			this.actRubricsStrings.Clear();
			this.routeStrings.Clear();


			using (var session = dataService.NewSession())
			{
				// Rubric names weigh 1, their keywords 0.9 and their category keywords 0.85. For
				// example, the name "Car Wash" adds ("car", 1) and ("wash", 1). The false and true
				// results of GetRubrics fill two separate lists.
				foreach (var rubric in session.RubricsRepo.GetRubrics(false))
				{
					var strings = new List<RelString>();
					ExtractWords(rubric.Name, 1d, strings);
					ExtractWords(rubric.Keywords, .9, strings);
					ExtractWords(rubric.Category.Keywords, .85, strings);
					allRubricsStrings.Add(new KeyValuePair<IRubric, IList<RelString>>(rubric, strings));
				}

				foreach (var rubric in session.RubricsRepo.GetRubrics(true))
				{
					var strings = new List<RelString>();
					ExtractWords(rubric.Name, 1d, strings);
					ExtractWords(rubric.Keywords, .9, strings);
					ExtractWords(rubric.Category.Keywords, .85, strings);
					compRubricsStrings.Add(new KeyValuePair<IRubric, IList<RelString>>(rubric, strings));
				}

				// Activity rubrics add no category words, only the name at 1 and keywords at 0.9.
				// The true result fills the dictionary and the false result fills the list.
				foreach (var rubric in session.ActivityRubricsRepo.GetRubrics(true))
				{
					var strings = new List<RelString>();
					ExtractWords(rubric.Name, 1d, strings);
					ExtractWords(rubric.Keywords, .9, strings);
					actRubricsStrings.Add(rubric, strings);
				}

				foreach (var rubric in session.ActivityRubricsRepo.GetRubrics(false))
				{
					var strings = new List<RelString>();
					ExtractWords(rubric.Name, 1d, strings);
					ExtractWords(rubric.Keywords, .9, strings);
					allActRubricsStrings.Add(new KeyValuePair<IActivityRubric, IList<RelString>>(rubric, strings));
				}

				foreach (var item in session.AddressesRepo.GetStreets())
				{
					var strings = new List<RelString>();
					ExtractWords(item.Name, 1d, strings);
					streetsStrings.Add(new KeyValuePair<IStreet, IList<RelString>>(item, strings));
				}

				// An address weighs its own value at 1 and, when present, its crossing street name
				// at 0.7.
				foreach (var item in session.AddressesRepo.GetAddresses())
				{
					var strings = new List<RelString>();
					ExtractWords(item.Value, 1d, strings);
					if (item.CrossingStreet != null)
						ExtractWords(item.CrossingStreet.Name, .7, strings);
					addressesStrings.Add(new KeyValuePair<IAddress, IList<RelString>>(item, strings));
				}

				foreach (var route in session.PTRepo.GetRoutes(false))
				{
					var strings = new List<RelString>();
					ExtractWords(route.Name, 1d, strings);
					routeStrings.Add(new KeyValuePair<IPTRouteMaster, IList<RelString>>(route, strings));
				}

				// Address words (value 0.7, crossing street 0.4) are added only when the building
				// name produced at least one word. A building whose name has no letters or digits
				// is still stored, with an empty list.
				foreach (var item in session.MapDataRepo.GetNamedBuildings())
				{
					var strings = new List<RelString>();
					ExtractWords(item.Name, 1d, strings);
					if (strings.Any())
					{
						if (item.Address != null)
						{
							ExtractWords(item.Address.Value, .7, strings);
							if (item.Address.CrossingStreet != null)
								ExtractWords(item.Address.CrossingStreet.Name, .4, strings);
						}
					}
					buildingsStrings.Add(new KeyValuePair<IBuilding, IList<RelString>>(item, strings));
				}

				// E-mail and website contacts add their Value at 0.8; fax and phone contacts add
				// their SearchValue at 1. Other contact types add nothing.
				foreach (var item in session.ActivitiesRepo.GetActivities())
				{
					var strings = new List<RelString>();
					ExtractWords(item.Name, 1d, strings);
					if (!string.IsNullOrEmpty(item.FreeKeywords))
						ExtractWords(item.FreeKeywords, .9, strings);
					if (!string.IsNullOrEmpty(item.FreeKeywords))
						ExtractWords(item.FreeKeywords, 1d, strings);
					foreach (var contact in item.Contacts)
					{
						if (contact.ContactType == ContactType.Email || contact.ContactType == ContactType.Website)
							ExtractWords(contact.Value, 0.8, strings);
						if (contact.ContactType == ContactType.Fax || contact.ContactType == ContactType.Phone)
							ExtractWords(contact.SearchValue, 1d, strings);
					}
					// Distinct drops only repeats equal in both word and weight, so a word found
					// at 1 and at 0.9 stays twice.
					strings = strings.Distinct().ToList();
					activitiesStrings.Add(new KeyValuePair<IActivity, IList<RelString>>(item, strings));
				}


				// Company words come from its name at 1, its keywords at 0.8, its own contacts,
				// and each office's name at 0.8 and contacts, all merged into one list per
				// company.
				foreach (var item in session.CompaniesRepo.GetCompanies())
				{
					var strings = new List<RelString>();
					ExtractWords(item.Name, 1d, strings);
					if (!string.IsNullOrEmpty(item.Keywords))
						ExtractWords(item.Keywords, 0.8, strings);
					foreach (var contact in item.Contacts)
					{
						if (contact.ContactType == ContactType.Email || contact.ContactType == ContactType.Website)
							ExtractWords(contact.Value, 0.8, strings);
						if (contact.ContactType == ContactType.Fax || contact.ContactType == ContactType.Phone)
							ExtractWords(contact.SearchValue, 1d, strings);
					}
					foreach (var office in item.Offices)
					{
						if (!string.IsNullOrEmpty(office.Name))
							ExtractWords(office.Name, 0.8, strings);
						foreach (var contact in office.Contacts)
						{
							if (contact.ContactType == ContactType.Email || contact.ContactType == ContactType.Website)
								ExtractWords(contact.Value, 0.8, strings);
							if (contact.ContactType == ContactType.Fax || contact.ContactType == ContactType.Phone)
								ExtractWords(contact.SearchValue, 1d, strings);
						}
					}
					strings = strings.Distinct().ToList();
					companiesStrings.Add(new KeyValuePair<ICompany, IList<RelString>>(item, strings));
				}

				// Stops are grouped by name: each distinct name yields one PTStopsWithName built
				// from that name, so stops sharing a name share one entry.
				foreach (var item in session.PTRepo.GetStops().Select(s => s.Name).Distinct())
				{
					var strings = new List<RelString>();
					ExtractWords(item, 1d, strings);
					strings = strings.Distinct().ToList();
					stopsStrings.Add(new KeyValuePair<PTStopsWithName, IList<RelString>>(new PTStopsWithName(item), strings));
				}
			}

			this.isBuilt = true;
		}

		/// <summary>
		/// Appends each word of txt to output in text order, all with the same weight.
		/// </summary>
		static private void ExtractWords(string txt, double rel, List<RelString> output)
		{
			foreach (var str in ExtractWords(txt))
			{
				output.Add(new RelString(str, rel));
			}
		}

		/// <summary>
		/// Lowercases with the current culture and yields each maximal run of letters and digits;
		/// any other character ends a run. For example, "Foo-Bar, 12" yields "foo", "bar" and "12",
		/// and an empty string yields nothing. Being lazy, a null txt throws at first enumeration,
		/// not at the call.
		/// </summary>
		public static IEnumerable<string> ExtractWords(string txt)
		{
			var txtl = txt.ToLower();
			var str = new StringBuilder(20);

			for (int i = 0; i < txtl.Length; i++)
			{
				if (char.IsDigit(txtl[i]) || char.IsLetter(txtl[i]))
					str.Append(txtl[i]);
				else if (str.Length > 0)
				{
					yield return str.ToString();
					str.Remove(0, str.Length);
				}
			}
			// Emits the last word when the text ends on a letter or digit, since no separator
			// follows to trigger the yield inside the loop.
			if (str.Length > 0)
				yield return str.ToString();
		}
	}
}
