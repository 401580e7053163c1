/*
 * Top-level schedule JSON: its "age_checkpoint" array becomes the checkpoint list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenvaNo.SaveTheDate
{
    public class RootObject
    {
        [JsonProperty(PropertyName = "age_checkpoint")]
        public IList<AgeCheckpoint> AgeCheckpoints { get; set; }
    }
}
