using System.Collections.Generic;
using MelnoFen.Models;

namespace MelnoFen.Services
{
    public static class StudentInfoApi
    {
        // The device's students are the parent's virtual cards, one per student.
        public static List<ParentVirtualCard> GetStudents(string deviceId)
        {
            return new VirtualCardApi().GetParentVirCards(deviceId);
        }
    }
}
