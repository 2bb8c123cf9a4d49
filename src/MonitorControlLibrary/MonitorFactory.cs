using MonitorControlLibrary.Interface;

namespace MonitorControlLibrary
{
    /// <summary>
    /// Creates the device object for the attached monitors, and names their models and modes.
    /// </summary>
    public class MonitorFactory
    {
        /// <summary>
        /// Model ids as GetMonitorModelList reports them, one per attached monitor.
        /// </summary>
        public enum ModelType
        {
            MAG_272CR,
            MAG_274UPF,
            MPG_321URX_QD,
            MPG_321URX_QD_Creator,
            MPG_321URX_QD_OD,
            MAG_274QRF_QD,
            MAG_321UP,
            MAG_321CUPV,
            MAG_274URF,
            MAG_274UPF_M290,
            MEG_342C,
            MEG_342C_6MS,
            MEG_381CQR_QD,
            MEG_342CQR_QD,
            MPG_341CQR_QD,
            MPG_341CQRX_QD,
            MPG_341CQPX_QD,
            MPG_341CQPX_QD_Creator,
            MPG_341CQPX_QD_OD,
            MEG_381CQR_QD_M290,
        }

        /// <summary>
        /// Game-mode codes read with CommandType.GetGameMode.
        /// </summary>
        public enum E_Scarlet
        {
            Auto,
            Racing,
            RTS,
            FPS,
            Gamer1,
            Gamer2,
            Gamer3,
            Gamer4,
            Gamers_Online1,
            Gamers_Online2,
            Gamers_Online3,
            Gamers_Online4,
        }

        /// <summary>
        /// Colour-space codes; positions 0 to 8 in declaration order.
        /// </summary>
        public enum E_SRGB
        {
            REDEYE_PROTECTION,
            STANDRRD,
            MOVIE,
            DCI_P3,
            ADOBE_RGB,
            COMFORT_VIEW,
            GAME,
            REC_709,
            DISPLAYP3,
        }

        /// <summary>
        /// Null when no monitor hub is attached.
        /// </summary>
        public static IMonitor newInstance()
        {
            return MonitorDevice.Open();
        }
    }
}
