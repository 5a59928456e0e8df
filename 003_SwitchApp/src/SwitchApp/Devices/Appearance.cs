/*
 * Pairs a byte-array appearance code with a short name. The constructor passes both through the
 * setters, and each getter returns the stored reference exactly as set, with no checks for null or
 * empty input.
 */
namespace SwitchApp.Devices
{
    public class Appearance
    {
        private byte[] _appearanceCode;
        private string _shortName;

        public Appearance(byte[] appearanceCode, string shortName)
        {
            SetAppearanceCode(appearanceCode);
            SetShortName(shortName);
        }

        public string GetShortName()
        {
            return _shortName;
        }

        public void SetShortName(string mShortName)
        {
            _shortName = mShortName;
        }

        public byte[] GetAppearanceCode()
        {
            return _appearanceCode;
        }

        public void SetAppearanceCode(byte[] mAppearanceCode)
        {
            _appearanceCode = mAppearanceCode;
        }
    }
}
