/*
 * Holds a window action and a thermometer visibility for one instruction. Enum fields start at
 * zero, so an instruction created with no values set means TOGGLE with the thermometer VISIBLE.
 */
using System;
using Java.Lang;
using Newtonsoft.Json;

namespace Telladex.Models
{
    public class PubSubCookInstruction
    {
        public enum ThermometerVisibility
        {
            VISIBLE,
            NOTVISIBLE
        }
        
        public enum WindowAction
        {
            TOGGLE,
            SHOW,
            HIDE
        }

        public PubSubCookInstruction() { }
        
        private WindowAction _action;
        public WindowAction Action
        {
            get { return _action; }
            set { _action = value; }  
        }

        private ThermometerVisibility _thermometer;
        public ThermometerVisibility Thermometer
        {
            get { return _thermometer; }
            set { _thermometer = value; }  
        }
    }
}
