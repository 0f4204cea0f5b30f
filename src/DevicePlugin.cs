namespace CyreZo
{
    /// <summary>
    /// Base of every device plug-in that the connection manager loads. The host hands the plug-in
    /// its device through Device, then opens it and reads its state.
    /// </summary>
    public abstract class DevicePlugin
    {
        protected HardwareDevice device;
        protected string pluginId;
        protected bool isReady;
        protected bool enabled;
        protected bool isCriticalActRunning;
        protected string profileName;
        protected Profile zmProfile;

        public HardwareDevice Device
        {
            get { return device; }
            set { device = value; }
        }

        public abstract bool OpenDevice();
        public abstract bool CloseDevice();
        public abstract bool PauseProcess();
        public abstract bool ResumeProcess();
        public abstract void RefreshDeviceData();

        public abstract event StateChangedDelegate DeviceInitialized;
    }
}
