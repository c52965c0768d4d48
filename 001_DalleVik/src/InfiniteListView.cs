/*
 * Extends ListView so that scrolling to the end runs LoadMoreCommand. Each time an item appears,
 * it is compared with the last item of the source, or with the last item of the last group when
 * grouping is on. The command runs only when it is set and CanExecute(null) allows it, and only
 * sources that are an IList are checked.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleVik
{
    public class InfiniteListView : ListView
    {
        /// <summary>
        /// Defaults to null, so no loading is triggered until a command is bound.
        /// </summary>
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create<InfiniteListView, ICommand>(bp => bp.LoadMoreCommand, default(ICommand));

        public InfiniteListView()
        {
            try
            {
                ItemAppearing += InfiniteListView_ItemAppearing;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set
            {
                if (LoadMoreCommand == value)
                    return;

                SetValue(LoadMoreCommandProperty, value);
                OnPropertyChanged("LoadMoreCommand");
            }
        }

        void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                IList collectionOrGroup = null;

                #region IsGroupingEnabled

                if (IsGroupingEnabled)
                {
                    var list = ItemsSource as IList;

                    if (list != null)
                    {
                        // For groups [[a, b], [c]], the last group is [c], so only c appearing
                        // triggers loading. A last group that is not an IList triggers nothing.
                        collectionOrGroup = list[list.Count - 1] as IList;

                        if (collectionOrGroup != null && e.Item == collectionOrGroup[collectionOrGroup.Count - 1])
                        {
                            // Load more

                            if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                            {
                                LoadMoreCommand.Execute(null);
                            }
                        }
                    }
                }

                #endregion

                #region else

                else
                {
                    var list = ItemsSource as IList;

                    if (list != null)
                    {
                        // Load more

                        if (e.Item == list[list.Count - 1])
                        {
                            if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                            {
                                LoadMoreCommand.Execute(null);
                            }
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
