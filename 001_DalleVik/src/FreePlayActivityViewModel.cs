/*
 * Keeps a growing list of account activity entries for a scrolling page, fetched five at a time.
 * LoadData appends the next page, using the current count of the list as the offset. LoadMoreData
 * starts a load only when none is running, and ReloadData swaps in an empty list so loading
 * restarts from offset 0. Choosing a bet entry that carries a bet id asks for BetDetailPage with
 * that id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DalleVik
{
    public class FreePlayActivityViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts empty, so the first LoadData asks for offset 0.
        /// </summary>
        private ObservableCollection<ActivityData> activities = new ObservableCollection<ActivityData>();
        ActivityData selectedActivity;

        public FreePlayActivityViewModel()
        {

        }

        public ObservableCollection<ActivityData> Activities
        {
            get
            {
                try
                {
                    return activities;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return default(ObservableCollection<ActivityData>);
            }

            set
            {
                try
                {
                    if (activities != value)
                    {
                        activities = value;

                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Activities)));
                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Activities)));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public ActivityData SelectedActivity
        {
            get
            {
                try
                {
                    return selectedActivity;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
                return default(ActivityData);
            }

            set
            {
                try
                {
                    if (selectedActivity != value)
                    {
                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedActivity)));

                        // Entries that are not BetActivityData, and bets with no BetId, raise the
                        // change notifications but open no page.
                        if ((value as BetActivityData) != null)
                        {
                            var selectedBetActivity = value as BetActivityData;

                            if (selectedBetActivity.BetId.HasValue)
                            {
                                Messages.RequestPageSend(this, typeof(BetDetailPage), selectedBetActivity.BetId.Value);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                    // Returning here skips the second notification below when navigation fails.
                    return;
                }

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedActivity)));
            }
        }

        protected async override void LoadData()
        {
            try
            {
                IsBusy = true;

                // The next five after the items already in the list. The page goes into the list
                // it was asked for, not into one a reload has put in its place meanwhile.
                var activities = Activities;
                // For example, with 10 entries already shown, this asks for limit 5 and offset 10.
                List<ActivityData> activitydatalist = await Activity.GetActivities(5, activities.Count);

                // A null result, which GetActivities returns when the request fails, or an empty
                // page leaves the list unchanged.
                if (activitydatalist != null && activitydatalist.Count > 0)
                {
                    activitydatalist.ForEach(z => activities.Add(z));

                    // This clears only the fetched list; the entries already copied into the
                    // collection stay there.
                    activitydatalist.Clear();
                }

                // IsBusy is cleared on success and when the request throws.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionHandler.HandleException(ex);
            }
        }

        protected async override void LoadMoreData()
        {
            try
            {
                // LoadData sets IsBusy before its first await. A second end-of-list event during a
                // fetch therefore returns here instead of requesting the same offset twice.
                if (IsBusy)
                    return;

                LoadingMessage = "Fetching more data...";

                LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override async void ReloadData()
        {
            try
            {
                // The new empty collection resets Count, so the following LoadData starts at
                // offset 0. The setter also tells the page to bind to the new collection.
                Activities = new ObservableCollection<ActivityData>();

                LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
