/*
 * Bundles a schedule profile, an optional photo and one checkpoint into a single object, rejecting
 * a null schedule or checkpoint at construction.
 */
using System;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    public class AgeCheckpointParams
    {
        public AgeCheckpointParams(Profile schedule, ImageSource photo, AgeCheckpoint ageCheckpoint)
        {
            if (schedule == null)
            {
                throw new ArgumentNullException(nameof(schedule));
            }
            if (ageCheckpoint == null)
            {
                throw new ArgumentNullException(nameof(ageCheckpoint));
            }

            Schedule = schedule;
            // Name is copied once here, so a later change to schedule.Name is not reflected.
            Name = schedule.Name;
            Photo = photo;
            AgeCheckpoint = ageCheckpoint;
        }

        public Profile Schedule { get; }

        public string Name { get; }

        public ImageSource Photo { get; }

        public AgeCheckpoint AgeCheckpoint { get; }
    }
}
