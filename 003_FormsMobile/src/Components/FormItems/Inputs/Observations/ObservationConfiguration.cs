/*
 * Holds the conditions under which a form item applies, as groups of observers. The whole
 * configuration is satisfied when any one group has every observer satisfied, an OR of ANDs. Each
 * observer pairs an input ID and an Observation with a configured value and delegates the check to
 * the input's Observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Forms.Data.Services;

namespace Forms.Mobile.Components.FormItems.Inputs.Observations
{
    public class ObservationConfiguration
    {
        public string InputOption { get; set; }
        public string Value { get; set; }
        public List<ObservationConfigurationObservers> Collection { get; set; }

        public ObservationConfiguration()
        {
            Collection = new List<ObservationConfigurationObservers>();
        }

        public bool Validate()
        {
            // With groups [A and B] and [C], it is true if A and B both hold, or if C holds. No
            // groups gives false, while a group with no observers counts as satisfied.
            return Collection.Any(a => a.Observers.All(o => o.Validate()));
        }

        public bool ContainsID(int id)
        {
            // True when any observer in any group watches the input with this ID.
            return Collection.Any(a => a.Observers.Any(o => o.InputID.Equals(id)));
        }
    }

    public class ObservationConfigurationObservers
    {
        public List<ObservationConfigurationObserver> Observers { get; set; }

        public ObservationConfigurationObservers()
        {
            Observers = new List<ObservationConfigurationObserver>();
        }
    }

    public class ObservationConfigurationObserver
    {
        public int InputID { get; set; }
        public Observation Observation { get; set; }
        public string Value { get; set; }
        public Observer Observer { get; set; }


        /// <summary>
        /// Delegates to the type-specific Observer and logs the ID, observation, value and result.
        /// Observer must be set before this is called.
        /// </summary>
        public bool Validate()
        {
            var validate = Observer.Validate(Observation, Value);

            Logger.Debug($"Validating {InputID} {Observation.ToString()} {Value} [{validate}]");

            return validate;
        }
    }
}
