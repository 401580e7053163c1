using System;
using System.Collections.Generic;
using Autofac;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
  public class ApplicationBag : Application
  {
    public static int GlobalVariable = 1;

    private static List<AgeCheckpoint> _childCheckPoints;
    private static List<AgeCheckpoint> _adolescentCheckPoints;
    private static List<AgeCheckpoint> _pregnantCheckPoints;

    /// <summary>
    /// Downloads run one after another, each awaited before the next starts, and the Adult schedule
    /// fills the pregnant list; being async void, the caller cannot await completion, so the lists
    /// stay null until all three finish.
    /// </summary>
    public static async void Initialise()
    {
      var scheduleDownloader = new ScheduleDownloader();
      _childCheckPoints = new List<AgeCheckpoint>(await scheduleDownloader.Download(AgeGroup.Child));
      _adolescentCheckPoints = new List<AgeCheckpoint>(await scheduleDownloader.Download(AgeGroup.Adolescent));
      _pregnantCheckPoints = new List<AgeCheckpoint>(await scheduleDownloader.Download(AgeGroup.Adult));
    }

    /// <summary>
    /// Copies the matching list into a new one. Adult gets entries only when isPregnant, so Adult
    /// with false returns an empty list, while Adolescent with true returns null.
    /// </summary>
    public static List<AgeCheckpoint> GetAgeCheckPoints(AgeGroup ageGroup, bool isPregnant = false)
    {
      var ageCheckPointsList = new List<AgeCheckpoint>();
      switch (ageGroup)
      {
        case AgeGroup.Child:
          ageCheckPointsList.AddRange(_childCheckPoints);
          break;
        case AgeGroup.Adolescent:
          ageCheckPointsList.AddRange(_adolescentCheckPoints);
          break;
      }

      if (isPregnant && ageGroup == AgeGroup.Adult)
      {
        ageCheckPointsList.AddRange(_pregnantCheckPoints);
      }

      if (isPregnant && ageGroup == AgeGroup.Adolescent)
      {
        ageCheckPointsList = null;
      }

      return ageCheckPointsList;
    }

    /// <summary>
    /// Adult names are looked up in the pregnant list, the same one GetAgeCheckPoints uses for
    /// pregnant adults.
    /// </summary>
    public static string GetScheduleInfo(AgeGroup ageGroup, string scheduleName)
    {
      List<AgeCheckpoint> scheduleList = null;
      switch (ageGroup)
      {
        case AgeGroup.Child:
          scheduleList = _childCheckPoints;
          break;
        case AgeGroup.Adolescent:
          scheduleList = _adolescentCheckPoints;
          break;
        case AgeGroup.Adult:
          scheduleList = _pregnantCheckPoints;
          break;
      }

      // Names are compared upper-cased, so "flu" matches "FLU"; the first match's About is
      // returned, or an empty string when none matches.
      foreach (AgeCheckpoint schedule in scheduleList)
      {
        if (scheduleName.ToUpper() != schedule.Name.ToUpper()) continue;
        return schedule.About;
      }

      return string.Empty;
    }
  }
}
