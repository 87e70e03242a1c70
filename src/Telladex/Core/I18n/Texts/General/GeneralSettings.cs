/*
 * Static accessors for settings labels: each method calls GetText with one fixed key on every
 * call, and the nested PanSizeEntries holds labels for the three pot sizes listed by
 * SettingPotSize.
 */
namespace Telladex.Core.I18n.Texts.General
{
  public class GeneralSettings : Base
  {
    public static string Unknown()                  { return GetText("General_Settings_Unknown");                       }
    public static string Unset()                    { return GetText("General_Settings_Unset");                         }
    public static string PanSize()                  { return GetText("General_Settings_PanSize");                       }
    public static class PanSizeEntries
    {
      public static string Size4L()                 { return GetText("General_Settings_PanSize_Entries_Size4L");        }
      public static string Size6L()                 { return GetText("General_Settings_PanSize_Entries_Size6L");        }
      public static string Size8L()                 { return GetText("General_Settings_PanSize_Entries_Size8L");        }
    }
  }
}
