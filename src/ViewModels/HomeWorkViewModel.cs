/*
 * Builds homework groups for one student. It loads the assignments into HomeworkApi's shared
 * cache, then makes one group per assignment day that holds that day's items and a label with
 * their count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using MelnoFen.Models;
using MelnoFen.Services;

namespace MelnoFen.ViewModels
{
	public class HomeWorkViewModel
    {

        public ObservableCollection<HomeworkGroup> HomeworkGroups { get; set; }




        public HomeWorkViewModel()
        {

        }

        public async Task<HomeWorkViewModel> LoadData(string studentID)
        {
            // Fills and returns a new instance rather than this one, so callers must use the
            // returned view model.
            var hVm = new HomeWorkViewModel();
            await HomeworkApi.LoadHomeworkData(studentID);

            var hw = HomeworkApi.GetAllHomework();
            var hwg = new List<HomeworkGroup>();

            foreach (var h in hw)
            {

                var hg = new HomeworkGroup();
                // The group's date label comes from the first assignment of that day.
                hg.AssignDate = h.AssignDateStr;
                var list = HomeworkApi.GetHomeworkByDate(h.AssignDate);
                hg.TotalHomework = string.Format("จำนวน {0} วิชา", list.Count);
                hg.HomeworkItems = new ObservableCollection<StudentHomeworkAssignment>(list);
                hwg.Add(hg);

            }
            hVm.HomeworkGroups = new ObservableCollection<HomeworkGroup>(hwg);

         
            return hVm;
        }

 
    }
}
