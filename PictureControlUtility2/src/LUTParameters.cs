using System.Collections.Generic;
using System.Linq;
using pcu;

namespace PictureControlUtility2
{
    /// <summary>
    /// The view model's copy of the custom tone curve (pcu.MANAGED_LUT_PARAMETERS). Every property
    /// but ActiveAnchorIndex announces its name when it changes. The anchors change only when
    /// their places do: the same anchors read again keep the list (its announcement queues a
    /// curve refresh, which reads them again).
    /// </summary>
    public class LUTParameters : PropertyBase
    {
        private double _whiteInLevel = 1.0, _whiteOutLevel = 1.0, _blackInLevel, _blackOutLevel, _gamma = 1.0, _gammaLevel = 1.0;
        private List<PCUPoint> _anchorPointList = new List<PCUPoint>();
        private int[] _lut = new int[0];

        public double WhiteInLevel { get { return _whiteInLevel; } set { Set(ref _whiteInLevel, value, "WhiteInLevel"); } }
        public double WhiteOutLevel { get { return _whiteOutLevel; } set { Set(ref _whiteOutLevel, value, "WhiteOutLevel"); } }
        public double BlackInLevel { get { return _blackInLevel; } set { Set(ref _blackInLevel, value, "BlackInLevel"); } }
        public double BlackOutLevel { get { return _blackOutLevel; } set { Set(ref _blackOutLevel, value, "BlackOutLevel"); } }
        public double Gamma { get { return _gamma; } set { Set(ref _gamma, value, "Gamma"); } }
        public double GammaLevel { get { return _gammaLevel; } set { Set(ref _gammaLevel, value, "GammaLevel"); } }
        public List<PCUPoint> AnchorPointList
        {
            get { return _anchorPointList; }
            set
            {
                if (!value.Select(p => new { p.X, p.Y }).SequenceEqual(_anchorPointList.Select(p => new { p.X, p.Y })))
                    Set(ref _anchorPointList, value, "AnchorPointList");
            }
        }
        public int[] Lut { get { return _lut; } set { Set(ref _lut, value, "Lut"); } }

        /// <summary>
        /// The anchor being edited in the tone-curve view, -1 for none.
        /// </summary>
        public int ActiveAnchorIndex { get; set; } = -1;
    }
}
