/*
 * Gives Match items a title so a bound view can read a Title next to the observable list of
 * matches. The title is fixed by the constructor and announced through PropertyChanged.
 */
namespace DalleVik
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Net.Http;

    public class MatchGroup : ObservableCollection<Match>
    {
        private string title;

        public MatchGroup(string title)
        {
            this.Title = title;
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            private set
            {
                // Assigning an equal title returns early, so no change event is raised.
                if (string.Equals(this.title, value))
                {
                    return;
                }

                this.title = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
            }
        }
    }
}
