/*
 * Holds job summaries in two shapes. JobOverviewRaw is a flat row that pairs one job's columns
 * with one job-info entry's columns, which carry a JobInfo prefix. JobOverviewModel holds the same
 * job fields once, with its info entries gathered into a Details list of JobInfoOverview items.
 * Each JobInfoOverview carries the JobID of the job it belongs to.
 */
using Forms.Common.Jobs;
using System;
using System.Collections.Generic;

namespace Forms.Data.Entities.Models
{
    public class JobOverviewModel
    {
        public int JobID { get; set; }
        public int FormID { get; set; }
        public string Title { get; set; }
        public string Colour { get; set; }
        public int ScheduleID { get; set; }
        public DateTime StartDate { get; set; }
        public bool Active { get; set; }
        public JobStates State { get; set; }
        public List<JobInfoOverview> Details { get; set; }

        /// <summary>
        /// Details starts as an empty list, so a new overview never has a null list and callers can
        /// add entries straight away.
        /// </summary>
        public JobOverviewModel()
        {
            Details = new List<JobInfoOverview>();
        }
    }

    public class JobInfoOverview
    {
        public int JobID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int ID { get; set; }
        public string FormTypeID { get; set; }
    }

    /// <summary>
    /// JobInfoActive has no counterpart on JobInfoOverview, so it is dropped when a row is turned
    /// into a detail entry.
    /// </summary>
    public class JobOverviewRaw
    {
        public int JobID { get; set; }
        public int FormID { get; set; }
        public string Title { get; set; }
        public string Colour { get; set; }
        public int ScheduleID { get; set; }
        public DateTime StartDate { get; set; }
        public JobStates State { get; set; }
        public bool Active { get; set; }
        public bool JobInfoActive { get; set; }
        public string JobInfoName { get; set; }
        public string JobInfoValue { get; set; }
        public int JobInfoID { get; set; }
        public string JobInfoFormTypeID { get; set; }
    }
}
