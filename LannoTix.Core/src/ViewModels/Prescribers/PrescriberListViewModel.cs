/*
 * Lists prescribers with text search and alphabetic grouping. Initialize loads every prescriber
 * from PrescriberRepository into _allPrescriber, and Filter narrows that cached list into
 * Prescribers. Each change of Prescribers notifies GroupedPrescribersForIosAndroid, which rebuilds
 * its groups each time it is read.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using Mobile.Core.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using Mobile.Core.Helpers;
using LannoTix.Core.Extensions;
using System.Linq;

namespace LannoTix.Core.ViewModels.Prescribers
{
    public class PrescriberListViewModel : PageViewModelBase
    {
        readonly PrescriberRepository _prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();
        /// <summary>
        /// Full list cached by Initialize; Filter always starts from it, never from the current
        /// Prescribers.
        /// </summary>
        private IReadOnlyList<Models.Db.Prescriber> _allPrescriber;
        private IEnumerable<Models.Db.Prescriber> _prescribers;
        private string _textFilter;

        public IEnumerable<Models.Db.Prescriber> Prescribers
        {
            get => _prescribers;
            set
            {
                if (Equals(_prescribers, value))
                {
                    return;
                }

                _prescribers = value;
                RaisePropertyChanged(() => GroupedPrescribersForIosAndroid);
                RaisePropertyChanged(() => Prescribers);
                RaisePropertyChanged(() => GroupedPrescribersForIosAndroid);
            }
        }

        public string TextFilter
        {
            get => _textFilter;
            set
            {
                if (string.Equals(_textFilter, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _textFilter = value;
                RaisePropertyChanged(() => TextFilter);
            }
        }

        /// <summary>
        /// Recupere la liste complete des medecins.
        /// </summary>
        /// <remarks>
        /// Ensuite il faut generer la nameSearch.
        /// </remarks>
        public async Task Initialize()
        {
            _allPrescriber = await _prescriberRepository.All();
            // SetSearch runs on each prescriber once after loading, before any Filter call reads
            // FullNameSearch.
            _allPrescriber.ForEach(x => x.SetSearch());
            Prescribers = _allPrescriber;
        }

        public void Filter()
        {
            // An empty filter restores the full list, or an empty list before Initialize has run.
            if (string.IsNullOrEmpty(TextFilter))
            {
                Prescribers = _allPrescriber ?? new List<Prescriber>();
                return;
            }

            // The filter has its spaces removed and is upper-cased, so "Jean Du" becomes "JEANDU",
            // which is matched as a substring of FullNameSearch; prescribers with a null
            // FullNameSearch never match.
            var textFilter = TextFilter.Replace(" ", "").ToUpper();

            Prescribers = _allPrescriber == null
                ? new List<Prescriber>()
                : _allPrescriber.Where(x => x.FullNameSearch?.Contains(textFilter) ?? false).ToList();
        }


        /// <summary>
        /// Pour Android et iOS, on trie et on regroupe par NameSort, les groupes dont la clé ne commence pas
        /// par une lettre étant placés sous une clé vide.
        /// </summary>
        public List<Grouping<string, Prescriber>> GroupedPrescribersForIosAndroid
        {
            get
            {
                if (Prescribers == null)
                {
                    return new List<Grouping<string, Prescriber>>();
                }

                // Sorted by LastName, FirstName and then NameSort, and grouped by NameSort;
                // GroupBy keeps the order in which keys first appear, so group order follows the
                // sort.
                var data =
                            Prescribers
                                .OrderBy(x => x.LastName)
                                .ThenBy(x => x.FirstName)
                                .ThenBy(x => x.NameSort)
                                .GroupBy(x => x.NameSort)
                                .Select(x => new Grouping<string, Prescriber>(x.Key, x))
                                .ToList()
                    ;

                // Keys whose first character is not a letter are relabelled " " after grouping, so
                // groups keyed "1" and "#" stay separate but are both shown as " ".
                data
                    .Where(x => !char.IsLetter(x.Key[0]))
                    .ToList()
                    .ForEach(x => x.Key = " ")
                    ;

                // Each read returns a new list built from the recomputed groups.
                return new List<Grouping<string, Prescriber>>(data);
            }
        }
    }
}
