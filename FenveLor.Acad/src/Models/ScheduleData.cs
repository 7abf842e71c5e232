/*
 * Settings for a scheduled run, including timing values and a SchedulePeriod, plus a simple
 * name/value pair type.
 */
using System;
using System.Windows.Forms; 
using Autodesk.ProcessPower.PnP3dPipeUI;
   
namespace FenveLor.Models
{
    public class ScheduleData
    {
        public bool IsActive { get; set; }  
        public string ConfigFile { get; set; } = "";
        public string ScheduleName { get; set; } = "";
        public string ScheduleDescription { get; set; } = "";
        /// <summary>
        /// Hours starts at 1. The other integers start at 0.
        /// </summary>
        public int Hours { get; set; } = 1;
        public int Repetition_Duration { get; set; }
        public int Repetition_Interval { get; set; }
        public int Every { get; set; }
        public int Am { get; set; }
        public string SchedulePath { get; set; } = "";
        /// <summary>
        /// Set to the current time when the object is created, not when it is used.
        /// </summary>
        public DateTime dateTime { get; set; } = DateTime.Now;

        public SchedulePeriod _SchedulePeriod;
    }
    /// <summary>
    /// Name and Value have no defaults and start null.
    /// </summary>
    public class PipePropertyData
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
