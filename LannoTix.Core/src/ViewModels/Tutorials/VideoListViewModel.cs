/*
 * Loads the tutorial tree from TutorialsRepository, flattens it into Videos and exposes it as
 * titled article groups for a grouped list. Initialize drives loading and the refresh spinner, and
 * RefreshCommand reruns it with a forced refresh. GroupedVideo is recomputed from Videos on every
 * read, and on iOS it hides articles whose title contains "Android".
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels.Tutorials
{
    public class VideoListViewModel : PageViewModelBase
    {
        private List<DocumentationTitleApi> _videos;

        /// <summary>
        /// Expression-bodied, so each read builds a new Command that calls Initialize(true).
        /// </summary>
        public Command RefreshCommand => new Command(async () => await Initialize(true));

        public List<DocumentationTitleApi> Videos
        {
            get => _videos;
            set
            {
                if (Equals(_videos, value)) return;
                _videos = value;
                // GroupedVideo is derived from Videos, so its change is raised here too.
                RaisePropertyChanged("GroupedVideo");
                RaisePropertyChanged("Videos");
            }
        }

        /// <summary>
        /// Titles whose Articles is null are dropped and the rest are sorted by Order. A null title
        /// becomes the key " ".
        /// </summary>
        public List<Grouping<string, DocumentationArticleApi>> GroupedVideo => Videos == null
            ? new List<Grouping<string, DocumentationArticleApi>>()
            : Videos.Where(x => x.Articles != null).OrderBy(x => x.Order).Select(x =>
                new Grouping<string, DocumentationArticleApi>(x.Title ?? " ", FilterArticles(x))).ToList();

        private static List<DocumentationArticleApi> FilterArticles(DocumentationTitleApi doc)
        {
            if (Device.RuntimePlatform != Device.iOS)
            {
                return doc.Articles.OrderBy(y => y.Order).ToList();
            }

            // The Contains match is case-sensitive, so only titles with that exact casing are
            // hidden.
            return doc.Articles.Where(x => !x.Title.Contains("Android")).OrderBy(y => y.Order).ToList();
        }

        public async Task Initialize(bool forceRefresh)
        {
            try
            {
                IsRefreshing = true;

                var node = await MobileUnity.Resolve<TutorialsRepository>().Get(forceRefresh);
                // A null tree leaves Videos as it was and shows a warning whose text depends on
                // connectivity; finally still clears IsRefreshing after the early return.
                if (node == null)
                {
                    var message = MobileUnity.Resolve<IConnectivityService>().IsConnected ? "Une erreur s'est produite lors de la récupération des vidéos."
                        : "Connectez-vous à internet pour visionner les vidéos.";
                    MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Warning, message, false);
                    return;
                }

                var videos = node.FlatenTree(0);
                Videos = videos;
            }
            finally
            {
                IsRefreshing = false;
            }
        }
    }
}
