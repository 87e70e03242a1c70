/*
 * Event-argument types carry user messages, times, temperatures and percentages to subscribers.
 * The two message classes compare by value. A nullable field matches only when both sides are null
 * or both hold the same number. The derived class first relies on the base comparison, which also
 * demands the exact same runtime type.
 */
using System;

namespace DM_Control {
  public class GenericMessageEventArgs : EventArgs {
    public GenericMessageEventArgs() { }
    public int MessageID { get; set; }

    public int? TimeInfo { get; set; }

    public override bool Equals(Object obj) {
       //Check for null and compare run-time types.
      if ((obj == null) || !GetType().Equals(obj.GetType())) {
         return false;
      } else {
         if (MessageID != ((GenericMessageEventArgs) obj).MessageID) return false;
         var a = TimeInfo;
         var b = ((GenericMessageEventArgs) obj).TimeInfo;
         // Null and 0 both become 0 in the first test, so HasValue is compared too: null against 0
         // is unequal, null against null is equal.
         return (a ?? 0) == (b ?? 0) && a.HasValue == b.HasValue;
      }
   }
   
   public override int GetHashCode()
   {
     // A null TimeInfo counts as 0, so equal objects hash alike; MessageID 3 with TimeInfo 45
     // gives 345.
     return MessageID*100 + TimeInfo.GetValueOrDefault();
   }
  }

  public class OrdinaryMessageEventArgs : GenericMessageEventArgs {
    public OrdinaryMessageEventArgs() { }
    public int? PowerInfo { get; set; }
    public bool ShowButton { get; set; }

    public bool PlaySound { get; set; }

    public UserMessageKind MessageKind { get; set; }

    public override bool Equals(object obj) {
      if (!base.Equals(obj)) {
         return false;
      } else {
        if (obj.GetType() == GetType()) {
          var tmp = (OrdinaryMessageEventArgs) obj;
          if (PlaySound == tmp.PlaySound) {
            var a = PowerInfo;
            var b = tmp.PowerInfo;
            if ((a ?? 0) == (b ?? 0) && a.HasValue == b.HasValue &&
                ShowButton == tmp.ShowButton &&
                MessageKind == tmp.MessageKind) {
              return true;
            }
          }
        }
         return false;
      }
   }
   
   public override int GetHashCode()
   {
      var tmp = 0;
      if(ShowButton) tmp++;
      if(PlaySound) tmp += 2;
      // Packs the fields in decimal steps, with tmp 1 for ShowButton and 2 for PlaySound. For
      // example, base 345, PowerInfo 2, MessageKind 1 and only ShowButton give 345211.
      return (((base.GetHashCode()*10 + PowerInfo.GetValueOrDefault())*10 + (int)MessageKind)*10 + tmp);
   }
  }

   public class TimeNotificationEventArgs : EventArgs {
      public TimeNotificationEventArgs() { }
      public int Time_sec { get; set; }
   }

   public class TemperatureNotificationEventArgs : EventArgs {
      public TemperatureNotificationEventArgs() { }
      public float Temperature { get; set; }
   }

   public class PercentNotificationEventArgs : EventArgs {
      public PercentNotificationEventArgs() { }
      public int Percent { get; set; }
   }
}
