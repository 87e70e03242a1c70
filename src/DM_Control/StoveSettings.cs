/*
 * Plain holder of stove kind, power level count and boost flag, starting as No_Kind, zero levels
 * and no boost until set.
 */
namespace DM_Control
{
    public class StoveSettings
    {
        private StoveKind stovekind = StoveKind.No_Kind;
		private int powerLevels = 0;
		private bool hasBoost = false;

        public StoveSettings() { }

        public StoveKind Stovekind
        {
            get { return stovekind; }
            set { stovekind = value; }
        }

        public int PowerLevels
        {
            get { return powerLevels; }
            set { powerLevels = value; }
        }

        public bool HasBoost
        {
            get { return hasBoost; }
            set { hasBoost = value; }
        }
    }
}
