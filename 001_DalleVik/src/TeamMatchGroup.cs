/*
 * Collects one season's games for a team into an observable list, then fills in header values.
 * These values are the team and season names in upper case, the win, loss and tie record, whether
 * ties are shown, and the average combined points. Every setter is private and raises
 * PropertyChanged only when the value differs, so only the constructor and FinishedLoading change
 * them. Callers add games first and then call FinishedLoading, and calling it again after more
 * games arrive recomputes from the whole list.
 */
namespace DalleVik
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    public class TeamMatchGroup : ObservableCollection<TeamMatch>
    {
        private string teamName;

        private string seasonName;

        private int seasonId;

        private int wins;

        private int losses;

        private int ties;

        private bool showTies;

        private double averagePoints;

        /// <summary>
        /// The season id is the key that TeamStatsViewModel uses to find the group for each game.
        /// </summary>
        public TeamMatchGroup(int seasonId)
        {
            this.SeasonId = seasonId;
        }

        public string TeamName
        {
            get
            {
                return this.teamName;
            }

            private set
            {
                if (string.Equals(this.teamName, value))
                {
                    return;
                }

                this.teamName = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("TeamName"));
            }
        }

        public string SeasonName
        {
            get
            {
                return this.seasonName;
            }

            private set
            {
                if (string.Equals(this.seasonName, value))
                {
                    return;
                }

                this.seasonName = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("SeasonName"));
            }
        }

        public int SeasonId
        {
            get
            {
                return this.seasonId;
            }

            private set
            {
                // The field starts at 0, so constructing with season 0 raises no event.
                if (this.seasonId == value)
                {
                    return;
                }

                this.seasonId = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("SeasonId"));
            }
        }

        public int Wins
        {
            get
            {
                return this.wins;
            }

            private set
            {
                if (this.wins == value)
                {
                    return;
                }

                this.wins = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("Wins"));
            }
        }

        public int Losses
        {
            get
            {
                return this.losses;
            }

            private set
            {
                if (this.losses == value)
                {
                    return;
                }

                this.losses = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("Losses"));
            }
        }

        public int Ties
        {
            get
            {
                return this.ties;
            }

            private set
            {
                if (this.ties == value)
                {
                    return;
                }

                this.ties = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("Ties"));
            }
        }

        public bool ShowTies
        {
            get
            {
                return this.showTies;
            }

            private set
            {
                if (this.showTies == value)
                {
                    return;
                }

                this.showTies = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("ShowTies"));
            }
        }

        public double AveragePoints
        {
            get
            {
                return this.averagePoints;
            }

            private set
            {
                if (this.averagePoints == value)
                {
                    return;
                }

                this.averagePoints = value;

                this.OnPropertyChanged(new PropertyChangedEventArgs("AveragePoints"));
            }
        }

        public void FinishedLoading()
        {
            // Names, record and the ties flag come from the first game only, and an empty group
            // leaves every value at its default.
            var firstMatch = this.FirstOrDefault();

            if (firstMatch != null)
            {
                this.TeamName = firstMatch.TeamName.ToUpper();
                this.ShowTies = firstMatch.ShowTies;
                this.SeasonName = firstMatch.SeasonName.ToUpper();
                // The server's season record carried on the first game is taken first.
                this.Wins = firstMatch.SeasonWins;
                this.Losses = firstMatch.SeasonLosses;
                this.Ties = firstMatch.SeasonTies;

                // An all-zero record is replaced by counting the games in this group. Wins 21-14,
                // losses 10-17 and ties 7-7, plus one unfinished game, give 1, 1 and 1.
                if (this.Wins + this.Losses + this.Ties == 0)
                {
                    // With no completed game the record stays at 0, 0 and 0.
                    if (this.Any(m => m.Completed))
                    {
                        this.Wins = this.Count(m => m.Won);
                        this.Losses = this.Count(m => m.Lost);
                        this.Ties = this.Count(m => m.Tied);
                    }
                }

                // The Any check is needed because Average throws on an empty sequence. If no game
                // qualifies, AveragePoints keeps its earlier value, which is 0 for a new group.
                if (this.Any(m => m.Completed && !m.Canceled && !m.Tied))
                {
                    // Only completed, non-canceled, non-tied games count. Totals of 35 and 27 give
                    // 31.0, and a 7-7 tie is left out.
                    this.AveragePoints = this.Where(m => m.Completed && !m.Canceled && !m.Tied).Average(m => m.TotalPoints);
                }
            }
        }
    }
}
