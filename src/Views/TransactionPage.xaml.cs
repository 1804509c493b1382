/*
 * Shows the cards linked to this device in a carousel and the transaction list for the selected
 * student. Appearing, or the app resuming, calls GetStudent, which reads the stored device ID and
 * fetches card summaries off the UI thread. It binds them to collectStudents and loads the first
 * card's transactions through collectStudents_CurrentItemChanged. GetCardTransactions then binds a
 * TransactionViewModel to ListViewTrans, or shows the empty message instead. The handlers share
 * the studentID field, and isFirstLoad makes only the first transaction load block.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Linq;
using Acr.UserDialogs;
using MelnoFen.Models;
using Xamarin.Essentials;
using MelnoFen.Services;
using MelnoFen.ViewModels;

namespace MelnoFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransactionPage : ContentPage
	{
        /// <summary>
        /// Cleared after the first GetCardTransactions call, so only that call waits for its load.
        /// </summary>
        bool isFirstLoad = true;

        /// <summary>
        /// Student whose transactions are shown. It is set from the first fetched card or the
        /// carousel's current item, and reused when the handler gets null arguments.
        /// </summary>
        string studentID = string.Empty;

        public TransactionPage()
		{
			InitializeComponent();

            // Online, the info panel starts hidden; offline, only the alert is shown and the panel
            // keeps its XAML visibility.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                stkDisplayInfo.IsVisible = false;
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");                
            }
        }

        /// <summary>
        /// Subscribing here lets a resume of the app refetch the cards; OnDisappearing removes the
        /// handler so a hidden page does not refetch.
        /// </summary>
        protected override void OnAppearing()
        {
            (Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;
            GetStudent();
        }

        void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            GetStudent();
        }

        protected override void OnDisappearing()
        {
            (Application.Current as App).OnResumeHandler -= Handle_OnResumeHandler; // <- Unsubscribed from the event (onresume)   
            base.OnDisappearing();
        }       

        private void collectStudents_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if(Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Null arguments mean a call from GetStudent rather than a swipe.
                if (e == null)
                {
                    if (string.IsNullOrEmpty(studentID))
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("ไม่มีข้อมูลการออกบัตรนักเรียน", "", "OK");
                        ListViewTrans.BindingContext = null;
                    }
                }
                else
                {
                    // Any other item type keeps the previously stored studentID.
                    if (e.CurrentItem is CardSummary card)
                    {
                        studentID = card.StudentID;
                    }
                }

                GetCardTransactions(studentID);
                return;
            }

            // Offline, the stale list is unbound so old transactions are not shown.
            Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            ListViewTrans.BindingContext = null;
        }

        private void GetStudent()
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Without a stored device ID nothing is fetched and no alert is shown.
                string deviceID = Preferences.Get("device_id", "");
                if (!string.IsNullOrEmpty(deviceID))
                {
                    // Starting with an empty list means a failed fetch binds an empty carousel
                    // rather than null.
                    List<CardSummary> cardSummary = new List<CardSummary>();

                    // The continuation runs whether the fetch succeeded or threw, and it moves to
                    // the main thread before touching controls.
                    Task.Run(async () =>
                    {
                        cardSummary = await GetCardSummary(deviceID);
                    }).ContinueWith(task =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // A failed lookup is told like a lost connection; the list stays empty.
                            if (task.IsFaulted)
                            {
                                Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                            }

                            collectStudents.ItemsSource = cardSummary;

                            // The null check covers PaymentApi returning null, which would clear
                            // the carousel's items.
                            var first = cardSummary?.FirstOrDefault();

                            // With no cards, studentID keeps its old value and no transactions are
                            // reloaded.
                            if (first != null)
                            {
                                studentID = first.StudentID;
                                // Passing null for the event args tells the handler to load the
                                // StudentID already stored above, not one from the carousel. Like
                                // a swipe, this runs on the main thread.
                                collectStudents_CurrentItemChanged(null, null);
                            }
                        });
                    });
                }
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }

        private void GetCardTransactions(string studentID)
        {
            // Stays null if LoadData throws, since the continuation runs either way.
            TransactionViewModel data = null;

            var loading = Task.Run(async () =>
            {
                data = await new TransactionViewModel().LoadData(studentID);

            }).ContinueWith(result => {

                Device.BeginInvokeOnMainThread(() =>
                {
                    ListViewTrans.BindingContext = data;
                    // A null data, when the load failed, shows the empty message too.
                    if (data?.TransactionGroups.Count > 0)
                    {
                        ListViewTrans.BindingContext = data;
                        ListViewTrans.IsVisible = true;
                        stkDisplayInfo.IsVisible = false;
                    }
                    else
                    {
                        lblDisplayInfo.Text = "ไม่มีรายการใช้จ่ายล่าสุด";
                        ListViewTrans.IsVisible = false;
                        stkDisplayInfo.IsVisible = true;
                    }

                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                });
            });

            // Only on the first call does this method wait until LoadData has finished or failed;
            // later calls return at once and the list fills in when the continuation runs.
            if (isFirstLoad)
            {
                // This waits for the continuation task, which finishes once the UI update is
                // queued, not once it has run.
                loading.Wait();
            }

            isFirstLoad = false;
        }

        /// <summary>
        /// Wraps the synchronous PaymentApi call in Task.Run so it runs on the thread pool; an
        /// exception it throws faults the returned task.
        /// </summary>
        public async Task<List<CardSummary>> GetCardSummary(string deviceId)
        {
            return await Task.Run(() =>
            {
                return PaymentApi.GetCardSummary(deviceId);
            });
        }
    }
}
