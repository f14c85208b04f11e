/*
 * Searches cached entities by text: a query is first tried as map coordinates, otherwise split
 * into lowercase tokens that are scored against the cached strings of each kind requested by the
 * flags. Every positive candidate goes through PushItemToResult, which keeps a bounded,
 * relevance-sorted list in a per-call SearchState. That list is then reordered with a per-kind
 * bias and name tie-breaks and turned into SearchItems. Search wraps this with a retry on
 * layout-swapped text and prepends grouped company and activity results; the cache is built in the
 * constructor and rebuilt by UpdateCache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brabenex.Geom;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
    /// <summary>
    /// Новая поисковая машина с продвинутым алгоритмом
    /// </summary>
    public class SearchEngineAdv : ISearchEngine
    {
        /// <summary>
        /// Pairs a found object with its raw match score; the per-kind bias is added only in the
        /// final ordering and in the returned SearchItems.
        /// </summary>
        private class SearchResultCandidate
        {
            public readonly object Item;
            public readonly double Relevance;

            public SearchResultCandidate(object item, double rel)
            {
                Item = item;
                Relevance = rel;
            }

            /// <summary>
            /// Orders by descending relevance, so the weakest candidate is last, which
            /// PushItemToResult relies on when trimming.
            /// </summary>
            public static int Compare(SearchResultCandidate a, SearchResultCandidate b)
            {
                return Comparer<double>.Default.Compare(b.Relevance, a.Relevance);
            }

            /// <summary>
            /// Per-kind bias on the raw score: rubrics rank above streets and activities, buildings
            /// are pushed down, other kinds (companies, addresses, stops, coordinates) get 0. A
            /// rubric scoring 0.5 ends at 1.09, a building scoring 1.0 at 0.79. The first matching
            /// check wins.
            /// </summary>
            public static double GetFinalRelDelta(object item)
            {
                if (item is IRubric)
                    return 0.59;
                if (item is IActivityRubric)
                    return 0.57;
                if (item is IStreet)
                    return 0.49;
                if (item is IActivity)
                    return 0.25;
                if (item is IBuilding)
                    return -0.21;

                return 0;
            }

            public static int CompareWithNames(SearchResultCandidate a, SearchResultCandidate b)
            {
                // Descending by biased score; ties are broken only when both items have the same
                // runtime type, otherwise they stay equal.
                int cmp = Comparer<double>.Default.Compare(b.Relevance + GetFinalRelDelta(b.Item), a.Relevance + GetFinalRelDelta(a.Item));

                // Tie-break within a kind: addresses by AddressHelper, activities by next closest
                // date, named kinds by name, the rest by ToString. The first matching branch wins
                // for an object implementing several interfaces.
                if (cmp == 0 && a.Item.GetType() == b.Item.GetType())
                {
                    if (a.Item is IAddress)
                    {
                        IAddress addrA = (IAddress)a.Item;
                        IAddress addrB = (IAddress)b.Item;
                        if (cmp == 0) // сравним по адресу
                            cmp = AddressHelper.Compare(addrA, addrB);
                    }
                    else if (a.Item is ICompany)
                        cmp = String.Compare((a.Item as ICompany).Name, (b.Item as ICompany).Name);
                    else if (a.Item is IRubric)
                        cmp = String.Compare((a.Item as IRubric).Name, (b.Item as IRubric).Name);
                    else if (a.Item is IActivityRubric)
                        cmp = String.Compare((a.Item as IActivityRubric).Name, (b.Item as IActivityRubric).Name);
                    else if (a.Item is IStreet)
                        cmp = String.Compare((a.Item as IStreet).Name, (b.Item as IStreet).Name);
                    else if (a.Item is IActivity)
                        cmp = ActivityHelper.CompareByNextClosestDate((IActivity)a.Item, (IActivity)b.Item);
                    else if (a.Item is PTStopsWithName)
                        cmp = String.Compare((a.Item as PTStopsWithName).Name, (b.Item as PTStopsWithName).Name);
                    else
                        cmp = String.Compare(a.Item.ToString(), b.Item.ToString());
                }

                return cmp;
            }
        }

        /// <summary>
        /// Per-call working data for one SearchInternal run; MinRelevance starts at 0, so only
        /// positive scores are kept until the list fills.
        /// </summary>
        private class SearchState
        {
            public SearchSettings Settings;
            public List<string> Tpl;
            public bool HasDigit;
            public bool HasLetter;
            public double MinRelevance;
            public List<SearchResultCandidate> Result = new List<SearchResultCandidate>();
        }

        /// <summary>
        /// Words a token may be a prefix of without being penalised when it matches nothing;
        /// GetMatch checks them with StartsWith, so "ул" against a street costs nothing.
        /// </summary>
        private static List<string> rubricStaticWords = new List<string>() { "рубрика", "сфера", "категория" };
        private static List<string> streetStaticWords = new List<string>() { "улица" };
        private static List<string> addressStaticWords = new List<string>() { "адрес", "улица" };
        private static List<string> buildingStaticWords = new List<string>() { "здание", "дом" };
        private static List<string> companyStaticWords = new List<string>() { "организация", "компания", "фирма" };
        private static List<string> officeStaticWords = new List<string>() { "офис", "филиал" };
        private static List<string> activityStaticWords = new List<string>() { "мероприятие", "событие", "активность" };
        private static List<string> activityRubricStaticWords = new List<string>() { "рубрика", "область", "категория", "сфера" };
        private static List<string> stopStaticWords = new List<string>() { "остановка" };
        private static List<string> routeStaticStrings = new List<string>() { "автобус", "маршрутка", "маршрутный", "маршрут", "такси", "маршрутное" };

        /// <summary>
        /// One coordinate pair: two decimals with 2–3 integer digits and at least 4 fractional
        /// digits, separated by a dot, whitespace or semicolon. Commas are turned into dots before
        /// matching, so a comma separator arrives as a dot.
        /// </summary>
        private static readonly Regex mapPointRe = new Regex(@"\b(\d{2,3}\.\d{4,})\s*(\.|\s|;)\s*(\d{2,3}\.\d{4,})\b");
        /// <summary>
        /// Two coordinate pairs, optionally parenthesised, spanning a rectangle; groups 1 and 3 are
        /// the first pair, 5 and 7 the second, the even groups capture separators.
        /// </summary>
        private static readonly Regex mapAreaRectRe = new Regex(@"\b\(?(\d{2,3}\.\d{4,})\s*(\.|,|;|\s)?\s*(\d{2,3}\.\d{4,})\s*\)?\s*(\.|;|,|\-|\s)?\s*\(?(\d{2,3}\.\d{4,})\s*(\.|,|;|\s)?\s*(\d{2,3}\.\d{4,})\s*\)?\b");

        private readonly SearchCache cache;
        
        /// <summary>
        /// Builds the cache at once, so construction carries the full SearchCache.Build cost before
        /// the first search.
        /// </summary>
        public SearchEngineAdv(IDataService dataService)
        {
            cache = new SearchCache(dataService);
            cache.Build();
        }

        /// <summary>
        /// Returns the rectangle spanned by two coordinate pairs, or Extents.Empty. In each pair
        /// the larger number is taken as longitude, so either order works; both points must fall in
        /// the lon 150–152, lat 59–60 window or the whole area is rejected.
        /// </summary>
        private Extents GetMapExtents(String text)
        {
            // Lets decimal commas parse invariantly: "59,5612 150,8023" becomes "59.5612
            // 150.8023", group 1 is 59.5612, group 3 is 150.8023, the swap gives lon 150.8023, lat
            // 59.5612, inside the window.
            text = text.Replace(',', '.');
            Match m = mapAreaRectRe.Match(text);
            Point pLeft = null;
            Point pRight = null;
            if (m.Success)
            {
                double lon = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                double lat = double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                if (lon < lat)
                {
                    double tmp = lon;
                    lon = lat;
                    lat = tmp;
                }
                if (lon >= 150 && lon <= 152 && lat >= 59 && lat <= 60)
                {
                    pLeft = Projection.LonlatToNative(new Point(lon, lat));

                    lon = double.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
                    lat = double.Parse(m.Groups[7].Value, CultureInfo.InvariantCulture);
                    if (lon < lat)
                    {
                        double tmp = lon;
                        lon = lat;
                        lat = tmp;
                    }
                    if (lon >= 150 && lon <= 152 && lat >= 59 && lat <= 60)
                    {
                        pRight = Projection.LonlatToNative(new Point(lon, lat));
                        return new Extents(new Point[] { pLeft, pRight });
                    }
                }
            }

            return Extents.Empty;
        }

        /// <summary>
        /// Single-point variant with the same swap and window check; null when no pair matches or
        /// it lies outside.
        /// </summary>
        private Point GetMapPoint(String text)
        {
            text = text.Replace(',', '.');
            Match m = mapPointRe.Match(text);
            if (m.Success)
            {
                double lon = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                double lat = double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                if (lon < lat)
                {
                    double tmp = lon;
                    lon = lat;
                    lat = tmp;
                }
                if (lon >= 150 && lon <= 152 && lat >= 59 && lat <= 60)
                    return Projection.LonlatToNative(new Point(lon, lat));
            }

            return null;
        }

        /// <summary>
        /// Функция собственно поиска. Возвращает объекты, удовлетворяющие запросу searchText.
        /// Результаты отсортированы по убыванию радевантности.
        /// </summary>
        public IList<SearchItem> SearchInternal(String searchText, RequestObjectType objectTypes, SearchSettings settings = null)
        {
            // A fresh state per call, so results and MinRelevance never carry over between
            // searches.
            SearchState state = new SearchState();
            state.Settings = settings ?? new SearchSettings();

            // search area
            Extents extent = GetMapExtents(searchText);
            Point mapPoint;
            // The area check runs first because the point pattern would also match an area's first
            // pair; coordinate hits get relevance 2 and skip text search entirely.
            if (!extent.IsEmpty)
            {
                PushItemToResult(extent, 2, state);
            }
            else if ((mapPoint = GetMapPoint(searchText)) != null)
            {
                PushItemToResult(mapPoint, 2, state);
            }
            else
            {
                // Token matching below is ordinal and case-sensitive, so the query is lowercased;
                // the static word lists are lowercase too.
                searchText = searchText.ToLower();

                List<string> tpl = new List<string>();
                StringBuilder sb = new StringBuilder(searchText.Length);
                bool hasDigit = false;
                bool hasLetter = false;
                // Splits on every character that is neither letter nor digit, so "пр. ленина, 10"
                // yields пр, ленина, 10; hasDigit and hasLetter look at the whole text.
                foreach (var ch in searchText)
                {
                    bool isDigit = Char.IsDigit(ch);
                    bool isLetter = Char.IsLetter(ch);
                    hasDigit = hasDigit || isDigit;
                    hasLetter = hasLetter || isLetter;
                    if (isDigit || isLetter)
                    {
                        sb.Append(ch);
                    }
                    else
                    {
                        if (sb.Length > 0)
                        {
                            tpl.Add(sb.ToString());
                            sb.Remove(0, sb.Length);
                        }
                    }
                }

                // True when the text is empty or ends with a separator, so the last word was
                // closed; the address search uses this as one of its triggers.
                bool noTmpl = sb.Length == 0;
                if (!noTmpl)
                    tpl.Add(sb.ToString());

                // удалим повторяющиеся
                tpl = tpl.Distinct().Take(10).ToList();

                // At most the first 10 distinct tokens are scored, which also caps the mismatch
                // penalty per candidate at -10.
                state.Tpl = tpl;
                state.HasDigit = hasDigit;
                state.HasLetter = hasLetter;

                // поиск в рубриках
                if ((objectTypes & RequestObjectType.Rubric) != RequestObjectType.None)
                {
                    // ApplyCompanyFilter selects which of the two cached rubric sets is scanned.
                    IEnumerable<KeyValuePair<IRubric, IList<SearchCache.RelString>>> rub = state.Settings.ApplyCompanyFilter ? cache.CompRubricsStrings : cache.AllRubricsStrings;
                    foreach (var rubricStrings in rub)
                    {
                        double rel = GetMatch(tpl, rubricStrings.Value, rubricStaticWords);
                        if (rel > 0)
                            PushItemToResult(rubricStrings.Key, rel, state);
                    }
                }

                // поиск в рубриках деятельности
                if ((objectTypes & RequestObjectType.ActivityRubric) != RequestObjectType.None)
                {
                    // ApplyActivityFilter selects which cached activity-rubric set is scanned.
                    IEnumerable<KeyValuePair<IActivityRubric, IList<SearchCache.RelString>>> rub = state.Settings.ApplyActivityFilter ? cache.ActRubricsStrings : cache.AllActRubricsStrings;
                    foreach (var rubricStrings in rub)
                    {
                        double rel = GetMatch(tpl, rubricStrings.Value, activityRubricStaticWords);
                        if (rel > 0)
                            PushItemToResult(rubricStrings.Key, rel, state);
                    }
                }

                // поиск улицы
                if ((objectTypes & RequestObjectType.Street) != RequestObjectType.None)
                {
                    foreach (var street in cache.StreetsStrings)
                    {
                        double rel = GetMatch(tpl, street.Value, streetStaticWords);
                        if (rel > 0)
                            PushItemToResult(street.Key, rel, state);
                    }
                }

                // поиск адреса и здания
                if ((objectTypes & RequestObjectType.Address) != RequestObjectType.None)
                {
                    // Addresses are scanned only for two or more tokens with a digit somewhere, as
                    // in "ленина 10", or lettered text ending in a separator, as in "ленина ";
                    // buildings below are scanned for any query with the Address flag.
                    if ((tpl.Count >= 2 && hasDigit) || (hasLetter && noTmpl))
                    {
                        foreach (var addr in cache.AddressesStrings)
                        {
                            double rel = GetMatch(tpl, addr.Value, addressStaticWords);
                            if (rel > 0)
                                PushItemToResult(addr.Key, rel, state);
                        }
                    }

                    foreach (var bld in cache.BuildingsStrings)
                    {
                        double rel = GetMatch(tpl, bld.Value, buildingStaticWords);
                        if (rel > 0)
                            PushItemToResult(bld.Key, rel, state);
                    }
                }

                // поиск по организации
                if ((objectTypes & RequestObjectType.Company) != RequestObjectType.None)
                {
                    foreach (var comp in cache.CompaniesStrings)
                    {
                        double rel = GetMatch(tpl, comp.Value, companyStaticWords);
                        if (rel > 0)
                            PushItemToResult(comp.Key, rel, state);
                    }
                }

                // поиск по остановкам
                if ((objectTypes & RequestObjectType.PTStopsWithName) != RequestObjectType.None)
                {
                    foreach (var stop in cache.PTStopsStrings)
                    {
                        double rel = GetMatch(tpl, stop.Value, stopStaticWords);
                        if (rel > 0)
                            PushItemToResult(stop.Key, rel, state);
                    }
                }

                // поиск по маршрутам
                if ((objectTypes & RequestObjectType.RouteMaster) != RequestObjectType.None)
                {
                    foreach (var route in cache.RouteStrings)
                    {
                        double rel = GetMatch(tpl, route.Value, routeStaticStrings);
                        if (rel > 0)
                            PushItemToResult(route.Key, rel, state);
                    }
                }

                // поиск в событиях
                if ((objectTypes & RequestObjectType.Activity) != RequestObjectType.None)
                {
                    // MinValue and MaxValue mean no date filter; a recognised date word narrows
                    // both bounds to one day.
                    DateTime filterAfter = DateTime.MinValue;
                    DateTime filterBefore = DateTime.MaxValue;

                    List<string> okWords = new List<string>(activityStaticWords);
                    // Only the first date word is used; it joins okWords so it can be forgiven as
                    // an unmatched token.
                    Regex dateRe = new Regex(@"\b(сегодня|завтра|послезавтра|вчера|позавчера)\b");
                    Match dateMatch = dateRe.Match(searchText);
                    if (dateMatch.Success)
                    {
                        // DateTime.Today is local, so the chosen day follows the machine's clock
                        // and time zone.
                        DateTime dayToday = DateTime.Today;
                        okWords.AddRange(SearchCache.ExtractWords(searchText.Substring(dateMatch.Index, dateMatch.Length)));
                        switch (dateMatch.Value)
                        {
                            case "сегодня":
                                filterAfter = dayToday;
                                break;
                            case "вчера":
                                filterAfter = dayToday.AddDays(-1);
                                break;
                            case "позавчера":
                                filterAfter = dayToday.AddDays(-2);
                                break;
                            case "завтра":
                                filterAfter = dayToday.AddDays(1);
                                break;
                            case "послезавтра":
                                filterAfter = dayToday.AddDays(2);
                                break;
                        }
                        filterBefore = filterAfter;
                    }

                    foreach (var act in cache.ActivitiesStrings)
                    {
                        IActivity activity = act.Key;
                        // Copies the activity's strings and adds its rubrics' strings at 70%
                        // weight, so a rubric match counts less than a title match; the copy
                        // leaves the cached list unchanged.
                        List<SearchCache.RelString> strs = new List<SearchCache.RelString>(act.Value);
                        foreach (var actRub in activity.Rubrics)
                            strs.AddRange(cache.ActRubricsStrings[actRub].Select(i => new SearchCache.RelString(i.Str, i.Rel * 0.70)));
                        double rel = 0;
                        // With a date filter, an activity inside the period starts at +0.75 and
                        // one outside at -0.15.
                        if (filterAfter > DateTime.MinValue || filterBefore < DateTime.MaxValue)
                        {
                            if (ActivityHelper.IsWithinDatePeriod(activity, filterAfter, filterBefore))
                                rel = rel + 0.75;
                            else
                                rel = rel - 0.15;
                        }

                        // Only an activity inside the period forgives the date word; otherwise the
                        // date token costs -1 unless a string matches it. For "концерт сегодня"
                        // and a title match of 1.0: today gives 1.75, another day -0.15 + 1.0 - 1
                        // = -0.15, dropped.
                        List<string> demandedWords = (rel > 0) ? okWords : activityStaticWords;

                        rel += GetMatch(tpl, strs, demandedWords);
                        if (rel > 0)
                            PushItemToResult(activity, rel, state);
                    }
                }
            }

            // PushItemToResult kept raw-score order and applied the limit before any bias; this
            // re-sort adds the bias and tie-breaks.
            state.Result.Sort(SearchResultCandidate.CompareWithNames);

            // Reported relevance includes the bias, consistent with the order just produced.
            return
                state.Result
                    .Select(i => new SearchItem(i.Item, i.Relevance + SearchResultCandidate.GetFinalRelDelta(i.Item), null))
                    .ToList();
        }

        /// <summary>
        /// Добавляет кандидата в результаты с учетом ограничения на их количество.
        /// </summary>
        private void PushItemToResult(object item, double rel, SearchState state)
        {
            // A limit of 0 means the default of 200.
            int limit = state.Settings.Limit;
            if (limit == 0)
                limit = 200;

            // Candidates must strictly beat MinRelevance; each insertion re-sorts the list so the
            // weakest entry is last.
            if (rel > state.MinRelevance)
            {
                state.Result.Add(new SearchResultCandidate(item, rel));
                state.Result.Sort(SearchResultCandidate.Compare);

                // On overflow every entry sharing the lowest score goes at once, so ties are never
                // split and the list can fall below the limit. Limit 3 holding 0.9, 0.5, 0.5 plus
                // 0.7: both 0.5s go, two remain, and MinRelevance becomes 0.5 + 1e-7 so another
                // 0.5 cannot re-enter.
                if (state.Result.Count > limit)
                {
                    double lastRel = state.Result.Last().Relevance;
                    state.Result.RemoveAll(i => i.Relevance == lastRel);
                    if (state.Result.Count < limit)
                        state.MinRelevance = lastRel + 1e-07;
                }

                // A full list raises the bar to its weakest score, so only strictly better
                // candidates get in later.
                if (state.Result.Count == limit)
                {
                    state.MinRelevance = state.Result.Last().Relevance;
                }
            }
        }

        /// <summary>
        /// Реализация с учетом ошибки в раскладке клавиатуры
        /// </summary>
        public IList<SearchItem> Search(String searchText, RequestObjectType objectTypes, SearchSettings settings = null)
        {
            // Both passes share this one settings object.
            settings = settings ?? new SearchSettings();
            IList<SearchItem> results = SearchInternal(searchText, objectTypes, settings);
            // Only an empty result triggers a second pass with the text retyped in the other
            // keyboard layout.
            if (!results.Any())
            {
                String searchTextInv = InverseKeyboardLayout(searchText);
                results = SearchInternal(searchTextInv, objectTypes, settings);
            }

            // Groups use the original searchText even when the swapped text produced the results,
            // and each needs at least two items. Activities are inserted after companies, so with
            // both present the activity group ends at index 0 and the company group at 1.
            if (!settings.SingleOnly)
            {
                List<ICompany> companies =
                    results.Select(si => si.SearchObject)
                        .OfType<ICompany>()
                        .ToList();
                if (companies.Count >= 2)
                {
                    // вставить выдачу специальным образом, с опознавательным знаком
                    results.Insert(0, new SearchItem(companies, searchText));
                }

                List<IActivity> activities =
                    results.Select(si => si.SearchObject)
                        .OfType<IActivity>()
                        .ToList();
                if (activities.Count >= 2)
                {
                    // вставить выдачу специальным образом, с опознавательным знаком
                    results.Insert(0, new SearchItem(activities, searchText));
                }
            }

            return results;
        }

        /// <summary>
        /// Перевод строк между русской и английской раскладками
        /// </summary>
        private const String translateSrc = "ёйцукенгшщзхъфывапролджэячсмитьбюЁЙЦУКЕНГШЩЗХЪФЫВАПРОЛДЖЭЯЧСМИТЬБЮ";
        /// <summary>
        /// Must stay aligned with translateSrc position by position and equal in length, since
        /// InverseKeyboardLayout indexes one string with the other's index.
        /// </summary>
        private const String translateDst = "`qwertyuiop[]asdfghjkl;'zxcvbnm,.~QWERTYUIOP{}ASDFGHJKL:\"ZXCVBNM<>";

        /// <summary>
        /// Maps each character by position between translateSrc and translateDst, e.g. 'q' to 'й'
        /// and 'Й' to 'Q'; the Cyrillic side is looked up first and characters in neither string
        /// are kept.
        /// </summary>
        private String InverseKeyboardLayout(String searchText)
        {
            StringBuilder sb = new StringBuilder(searchText.Length);
            foreach (var ch in searchText)
            {
                int idx = translateSrc.IndexOf(ch);
                if (idx >= 0)
                {
                    sb.Append(translateDst[idx]);
                    continue;
                }

                idx = translateDst.IndexOf(ch);
                if (idx >= 0)
                {
                    sb.Append(translateSrc[idx]);
                    continue;
                }

                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Подсчет меры близости строк
        /// </summary>
        private static double GetMatch(IList<string> template, IList<SearchCache.RelString> words, IList<string> ignoreMismatched = null)
        {
            // Sums over query tokens the best score among candidate strings times that string's
            // Rel; a token without a positive match costs 1 unless it is a prefix of an
            // ignoreMismatched word. Callers keep a candidate only when the sum is positive.
            double match = 0;
            // Only the first 32 tokens and the first 32 candidate strings are considered.
            int limit = 32;

            for (int i = 0; i < template.Count && i < limit; i++)
            {
                // With a strict comparison the first string reaching the best score wins ties, and
                // its Rel is the one used.
                double localMatch = -1;
                double localRel = 0;
                for (int j = 0; j < words.Count && j < limit; j++)
                {
                    double eachMatch = GetMatch(template[i], words[j].Str);
                    if (eachMatch > localMatch)
                    {
                        localMatch = eachMatch;
                        localRel = words[j].Rel;
                    }
                }

                // A best score of exactly 0, a one-letter prefix, counts as a miss. Tokens ленина,
                // 10 against strings ленина (Rel 1) and 110 (Rel 0.5): 1.0 × 1 + 0.267 × 0.5 ≈
                // 1.13.
                if (localMatch > 0)
                {
                    match += localMatch * localRel;
                }
                else if (ignoreMismatched == null || !ignoreMismatched.Any(iw => iw.StartsWith(template[i])))
                {
                    match -= 1;
                }
            }

            return match;
        }

        /// <summary>
        /// Scores one token against one string: exact match 1.0, a prefix 0.9 × token length /
        /// string length, a substring 0.4 × that ratio, otherwise -1. "лен" in "ленина" gives 0.9 ×
        /// 3 / 6 = 0.45; "10" in "110" gives 0.4 × 2 / 3 ≈ 0.267.
        /// </summary>
        private static double GetMatch(string tpl, string word)
        {
            int length = word.Length;
            int tplLength = tpl.Length;

            bool equals = string.Equals(tpl, word);

            if ((tplLength >= 2 || Char.IsDigit(tpl[0])) && equals)
            {
                return 1.0;
            }

            // Reached only by a single non-digit character equal to the whole string, which scores
            // 0.7 instead of 1.0.
            if (String.Equals(tpl, word))
            {
                return 0.7;
            }

            bool starts = word.StartsWith(tpl);
            // A one-letter word other than a digit only matches exactly (above); as a prefix it
            // scores 0 and elsewhere -1. An empty tpl throws at tpl[0]; the tokenizer never
            // produces one.
            if (tplLength >= 2 || Char.IsDigit(tpl[0]))
            {
                double startsWithFactor = 0;
                double containsFactor = 0;
                if (starts)
                {
                    startsWithFactor = 0.9 * tplLength / length;
                }
                else if (word.Contains(tpl))
                {
                    containsFactor = 0.4 * tplLength / length;
                }

                if (startsWithFactor > 0 || containsFactor > 0)
                {
                    return Math.Max(startsWithFactor, containsFactor);
                }
            }
            else if (starts)
            {
                // too short. skip it, it creates a lot of common matches
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Only flags the cache and notifies listeners; nothing is rebuilt until UpdateCache.
        /// </summary>
        public void MarkCacheOutdated()
        {
            cache.IsBuilt = false;
            RaiseCacheIsOutdatedChanged();
        }

        /// <summary>
        /// Rebuilds synchronously, then raises the change event.
        /// </summary>
        public void UpdateCache()
        {
            cache.Build();
            RaiseCacheIsOutdatedChanged();
        }

        public bool CacheIsOutdated
        {
            get { return !cache.IsBuilt; }
        }

        /// <summary>
        /// Raised by both MarkCacheOutdated and UpdateCache, whether or not CacheIsOutdated
        /// actually changed.
        /// </summary>
        public event EventHandler CacheIsOutdatedChanged;
        private void RaiseCacheIsOutdatedChanged()
        {
            if (CacheIsOutdatedChanged != null)
                CacheIsOutdatedChanged(this, EventArgs.Empty);
        }
    }
}
