using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.Services;

namespace MelnoFen.ViewModels
{
    public class TransactionViewModel
    {
        public ObservableCollection<TransactionGroup> TransactionGroups { get; set; }

        /// <summary>
        /// Returns a new view model with the student's transactions grouped by day, in the order
        /// the server sends them.
        /// </summary>
        public async Task<TransactionViewModel> LoadData(string studentID)
        {
            var transactions = await PaymentApi.GetCardTransactions(studentID);

            var groups = transactions
                .GroupBy(t => t.TransactionDateTime.Date)
                .Select(g => new TransactionGroup
                {
                    TransDate = DateTimeThaiConverter.ConvertToThaiStringShort(g.Key),
                    CardTransItems = new ObservableCollection<CardTransaction>(g)
                });

            return new TransactionViewModel { TransactionGroups = new ObservableCollection<TransactionGroup>(groups) };
        }
    }
}
