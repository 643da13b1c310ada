/*
 * Meeting request and response shapes. Create, update and delete requests name their target by
 * integer ID. Availability data nests days, and their time slots, under a name. The configuration
 * types list persons, each with several configurations; a person is keyed by an int
 * ConfigurationID in one place and by a string ID in the other.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MeetingUpdateModel
    {
        public int MeetingID { get; set; }

        public string Notes { get; set; }
    }

    public class MeetingDeleteModel
    {
        public int MeetingID { get; set; }
    }

    public class MeetingCreateModel
    {
        public int ConfigurationID { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Day is plain text while StartTime and EndTime are TimeSpan values, so this model fixes
        /// no date format.
        /// </summary>
        public string Day { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }
    }


    public class MeetingPersonData
    {
        public List<MeetingPersonModel> Persons { get; set; }
    }

    public class MeetingPersonModel
    {
        public int ConfigurationID { get; set; }

        public string FullName { get; set; }
    }


    public class MeetingPersonAvailabilityData
    {
        public string Name { get; set; }

        public List<PersonAvailableDayModel> Days { get; set; }
    }

    public class PersonAvailableDayModel
    {
        public string Day { get; set; }

        public List<PersonAvailableDayTimeModel> Times { get; set; }
    }

    public class PersonAvailableDayTimeModel
    {
        /// <summary>
        /// Each slot repeats a Day string, in addition to the Day of the PersonAvailableDayModel
        /// that holds it.
        /// </summary>
        public string Day { get; set; }

        public string Name { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }
    }



    //configuration

    public class MeetingConfigurationPersonData
    {
        public List<MeetingConfigurationPersonModel> Persons { get; set; }
    }

    public class MeetingConfigurationPersonModel
    {
        public string ID { get; set; }

        public string FullName { get; set; }

        public List<MeetingConfigurationSimpleModel> Configurations { get; set; }
    }

    public class MeetingConfigurationSimpleModel
    {
        public int ID { get; set; }

        public string Period { get; set; }

        public string Name { get; set; }
    }
}
