/*
 * Shows four hardware summaries (motherboard, processor, memory, graphics) and refreshes their
 * clock readings on a polling timer. The constructor gets a system-info manager, picks one
 * discrete GPU module and reads the processor vendor; the first Loaded event then fills every
 * summary and starts a DispatcherTimer. Each tick rewrites only the frequency text: captions are
 * set once by passing true for bUpdateAll. Start and stop requests from Loaded, Unloaded, the
 * expander handlers and the public StartTimer/StopTimer all go through StartHardwareMonitorTimer
 * and StopHardwareMonitorTimer. The system-info manager is shared state: most paths check it for
 * null, and it is set to null when reading frequencies fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

using EasyTune.Features.CustomUserControls;
using Norrano.MetroControls;

using Norrano.Engine.EnvironmentControl.Mainboard;
using Norrano.Engine.GraphicsCard;
using Norrano.Engine.GraphicsCard.Nvidia;
using Norrano.Engine.GraphicsCard.Amd;
using Norrano.GraphicsCard.Common;
using Norrano.Diagnostics;
using Norrano.Processor;

namespace EasyTune.Features
{
    /// <summary>
    /// Interaction logic for ClockMonitorUserControl.xaml
    /// </summary>
    public partial class ClockMonitorUserControl : UserControl
    {
        // Using a DependencyProperty as the backing store for HasLoadedProperty.  
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HasLoadedProperty =
            DependencyProperty.Register("HasLoaded", typeof(Boolean), typeof(ClockMonitorUserControl), new PropertyMetadata(false));
        /// <summary>
        /// Guards the first-load initialization in the Loaded handler: true while initialization is
        /// queued or done, and reset to false when it fails so a later Loaded event tries again.
        /// </summary>
        public bool HasLoaded
        {
            get { return (bool)GetValue(HasLoadedProperty); }
            protected set { SetValue(HasLoadedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ProcessorVendorProperty.  
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ProcessorVendorProperty =
            DependencyProperty.Register("ProcessorVendor", typeof(ProcessorVendors), typeof(ClockMonitorUserControl), new PropertyMetadata(ProcessorVendors.VENDOR_UNKNOWN));
        /// <summary>
        /// Filled once in InitObjects from ProcessorInterpretor.GetManuature.
        /// UpdateGraphicsGroupInfo uses it to decide what to show when no discrete GPU module was
        /// found.
        /// </summary>
        public ProcessorVendors ProcessorVendor
        {
            get { return (ProcessorVendors)GetValue(ProcessorVendorProperty); }
            protected set { SetValue(ProcessorVendorProperty, value); }
        }


        private const string STR_PRODUCT_NAME = "ThermalConsole";

        /// <summary>
        /// Tick period in seconds for the polling timer, so the clocks refresh every 3 seconds.
        /// </summary>
        private const int VAL_MAX_SECONDS_UPDATE_CLOCK_INFO = 3;

        //System Information
        private SystemInfoControlModule m_systemInfoMgr = null;
        /// <summary>
        /// Created only in InitHardwareMonitorTimer. It stays null if InitObjects fails earlier,
        /// and then Start/Stop do nothing and IsStartTimer returns false.
        /// </summary>
        private DispatcherTimer m_hardwareMonitorDispatcherTimer = null;

        //graphics card
        private GraphicsCardControlModule m_graphicsCardControlMgr = null;
        /// <summary>
        /// At most one of these two is set by InitExternalGpuObjects, and the Nvidia one takes
        /// precedence. Both null means the graphics summary depends on the processor vendor
        /// instead.
        /// </summary>
        private NvidiaGeforceGraphicsModule m_nvidiaGeForceGraphicsMgr = null;
        private AmdRadeonGraphicsModule m_amdRadeonGraphicsMgr = null;

        /// <summary>
        /// Passing null makes InitObjects create its own SystemInfoControlModule.
        /// </summary>
        public ClockMonitorUserControl()
            : this(null)
        {
        }

        /// <summary>
        /// InitializeComponent must run first because InitObjects can call the Clear/Update
        /// methods, which write to the named summary elements created from the XAML. Event handlers
        /// are attached last, once the managers exist.
        /// </summary>
        public ClockMonitorUserControl(SystemInfoControlModule oSystemInfoManager)
            : base()
        {
            this.InitializeComponent();

            this.InitObjects(oSystemInfoManager);

            this.InitEventHandlers();
        }

        /// <summary>
        /// Public entry to start polling. If the manager is already there it just starts the timer.
        /// Otherwise it builds a new manager and refills all summaries first, and starts only if
        /// that refill succeeds.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                if (null != m_systemInfoMgr)
                {
                    this.StartHardwareMonitorTimer();
                }
                else
                {
                    // InitGroupInfos may dispose this new manager and set the field back to null
                    // when reading frequencies fails, and then the timer is not started.
                    m_systemInfoMgr = new SystemInfoControlModule();
                    if (true == this.InitGroupInfos())
                    {
                        this.StartHardwareMonitorTimer();
                    }
                }
            }
            catch (Exception e)
            {
                DebugConsole.WriteLine(e, System.Diagnostics.EventLogEntryType.Error);
                this.ChangeDisplayState4GroupInfo(true);
            }
        }

        public void StopTimer()
        {
            this.StopHardwareMonitorTimer();
        }

        /// <summary>
        /// Reports whether the polling timer is enabled; false when the timer was never created.
        /// </summary>
        public bool IsStartTimer()
        {
            return this.CheckHardwareMonitorTimerRunning();
        }

        /// <summary>
        /// Sets up the managers, the GPU module and the processor vendor, then creates the timer.
        /// The two steps sit in separate try blocks so that a failure in the first one returns
        /// before the timer is created.
        /// </summary>
        private void InitObjects(SystemInfoControlModule oSystemInfoManager)
        {
            bool bException = false;

            //Create System Info Objects.
            try
            {
                bException = false;

                // A manager passed in takes precedence; a new one is created only when none is
                // held yet.
                if (null != oSystemInfoManager)
                {
                    m_systemInfoMgr = oSystemInfoManager;
                }
                else if (null == m_systemInfoMgr)
                {
                    m_systemInfoMgr = new SystemInfoControlModule();
                }

                // The fields themselves are passed as out arguments, so inside
                // InitExternalGpuObjects the parameter and m_graphicsCardControlMgr are the same
                // storage. Writes to either name change the field at once.
                this.InitExternalGpuObjects(out m_graphicsCardControlMgr, out m_nvidiaGeForceGraphicsMgr, out m_amdRadeonGraphicsMgr);

                ProcessorVendors _processorVendor;
                uint _processorSignature;
                // Only the vendor is kept; the signature output is not stored.
                ProcessorInterpretor.GetManuature(out _processorVendor, out _processorSignature);
                this.ProcessorVendor = _processorVendor;

            }
            catch (Exception e)
            {
                DebugConsole.WriteLine(e, System.Diagnostics.EventLogEntryType.Error);
                this.ChangeDisplayState4GroupInfo(true);
                bException = true;
            }
            // Leaving here skips InitHardwareMonitorTimer, so a failed hardware setup leaves the
            // timer null.
            if (bException == true)
                return;

            try
            {
                bException = false;

                this.InitHardwareMonitorTimer();
            }
            catch (Exception e)
            {
                DebugConsole.WriteLine(e, System.Diagnostics.EventLogEntryType.Error);
                this.ChangeDisplayState4GroupInfo(true);
                bException = true;
            }
        }

        /// <summary>
        /// Creates the graphics card manager and keeps only the first GPU module of one brand.
        /// Because the first out argument aliases m_graphicsCardControlMgr, the code below can use
        /// the field and the parameter interchangeably. Each failure branch disposes the manager
        /// and sets it to null, and leaves both GPU outputs null.
        /// </summary>
        private void InitExternalGpuObjects(out GraphicsCardControlModule pGraphicsCardControlModule, out NvidiaGeforceGraphicsModule pNvidiaGeForceGraphicsWrapper, out AmdRadeonGraphicsModule pAmdRadeonGraphicsWrapper)
        {
            pGraphicsCardControlModule = null;
            pNvidiaGeForceGraphicsWrapper = null;
            pAmdRadeonGraphicsWrapper = null;

            try
            {
                if (null == pGraphicsCardControlModule)
                {
                    pGraphicsCardControlModule = new GraphicsCardControlModule();
                }

                // An unsupported manager is disposed right away, and the method returns with all
                // three outputs null.
                if (pGraphicsCardControlModule.Supported == false)
                {
                    pGraphicsCardControlModule.Dispose();
                    pGraphicsCardControlModule = null;
                    return;
                }

                // The same object as pGraphicsCardControlModule through the out alias. With zero
                // Nvidia and zero AMD GPUs there is nothing to monitor, so the manager is
                // released.
                if (m_graphicsCardControlMgr.AmdGpuCount == 0 && m_graphicsCardControlMgr.NvidiaGpuCount == 0)
                {
                    m_graphicsCardControlMgr.Dispose();
                    m_graphicsCardControlMgr = null;
                    return;
                }

                // Nvidia is checked first. A system with one Nvidia and one AMD GPU ends up with
                // only the Nvidia module; the AMD list is read only when the Nvidia count is zero.
                if (m_graphicsCardControlMgr.NvidiaGpuCount > 0)
                {
                    List<NvidiaGeforceGraphicsModule> _pNvidiaGpuList = new List<NvidiaGeforceGraphicsModule>();
                    m_graphicsCardControlMgr.GetObjects(ref _pNvidiaGpuList);

                    // An empty list despite a nonzero count releases the manager. The GPU output
                    // stays null, so the graphics summary falls back to the processor-vendor rule.
                    if (_pNvidiaGpuList == null || _pNvidiaGpuList.Count == 0)
                    {
                        m_graphicsCardControlMgr.Dispose();
                        m_graphicsCardControlMgr = null;
                        return;

                    }
                    // Only element 0 is used; further GPUs of the same brand are not shown.
                    if (_pNvidiaGpuList[0] != null)
                    {
                        pNvidiaGeForceGraphicsWrapper = _pNvidiaGpuList[0];
                    }
                }
                else
                {
                    List<AmdRadeonGraphicsModule> _pAmdGpuList = new List<AmdRadeonGraphicsModule>();
                    m_graphicsCardControlMgr.GetObjects(ref _pAmdGpuList);

                    if (_pAmdGpuList == null || _pAmdGpuList.Count == 0)
                    {
                        m_graphicsCardControlMgr.Dispose();
                        m_graphicsCardControlMgr = null;
                        return;

                    }
                    if (_pAmdGpuList[0] != null)
                    {
                        pAmdRadeonGraphicsWrapper = _pAmdGpuList[0];
                    }
                }
            }
            catch
            {
                // Rethrowing sends any failure to the catch in InitObjects, which logs it and
                // skips timer creation.
                throw;
            }
        }

        /// <summary>
        /// ShutdownStarted is attached here and again on every Loaded; the Loaded handler removes
        /// it before adding it, so it never runs twice.
        /// </summary>
        private void InitEventHandlers()
        {
            this.Loaded += new RoutedEventHandler(ClockMonitorUserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(ClockMonitorUserControl_Unloaded);
            this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);
        }

        /// <summary>
        /// Fills all four summaries, captions included, and returns true only when the frequency
        /// read succeeded. On false, callers must not start the timer. With no manager, every
        /// summary is reset to its placeholder text.
        /// </summary>
        private bool InitGroupInfos()
        {
            bool bRet = false;

            string frequencyOfProcessorText = string.Empty;
            string frequencyOfIntergrateGPUText = string.Empty;
            string frequencyOfAperture = string.Empty;
            string frequencyOfMemoryText = string.Empty;
            if (null != m_systemInfoMgr)
            {
                this.UpdateMotherboardGroupInfo();
                try
                {
                    // The aperture and integrated-GPU outputs are read but not shown here. The
                    // integrated GPU clock comes from GetCurrentIntegratedGraphicsFrequency
                    // instead.
                    this.m_systemInfoMgr.GetCurrentProcessorFrequency(out frequencyOfProcessorText, out frequencyOfIntergrateGPUText, out frequencyOfAperture, out frequencyOfMemoryText);
                }
                catch (Exception e)
                {
                    // A failed read disposes the manager and sets it to null. The early return
                    // below then gives false, and every later null check on the manager turns
                    // polling off.
                    Console.WriteLine(e);
                    m_systemInfoMgr.Dispose();
                    m_systemInfoMgr = null;
                }

                if (null == m_systemInfoMgr)
                {
                    return bRet;
                }
                    
                // Passing true also sets the captions (processor name, memory maker, GPU name);
                // ticks pass false and change only the frequency line.
                this.UpdateProcessorGroupInfo(true, frequencyOfProcessorText);
                this.UpdateMemoryGroupInfo(true, frequencyOfMemoryText);
                this.UpdateGraphicsGroupInfo(true);

                bRet = true;
            }
            else
            {
                this.ClearMotherboardGroupInfo();
                this.ClearProcessorGroupInfo();
                this.ClearMemoryGroupInfo();
                this.ClearGraphicsGroupInfo();


                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Writes the board model as caption and the BIOS version line; any exception puts back the
        /// placeholder text.
        /// </summary>
        private void UpdateMotherboardGroupInfo()
        {
            if (null == m_systemInfoMgr)
            {
                return;
            }

            try
            {
                Norrano.EnvironemntControl.Mainboard.MotherboardInfo moboInfo = new Norrano.EnvironemntControl.Mainboard.MotherboardInfo();
                this.m_systemInfoMgr.GetMotherboardInfo(ref moboInfo);
                this.motherboardSummary.Caption = moboInfo.Model;
                // A BiosVersion of "F12" shows as "BIOS: F12".
                this.motherboardSummary.ContentEmphasis = string.Format("BIOS: {0}", moboInfo.BiosVersion);
            }
            catch
            {
                this.ClearMotherboardGroupInfo();
            }
        }

        /// <summary>
        /// Shows the processor clock text, and the processor name too when bUpdateAll is true.
        /// Null, empty or whitespace-only text, for example "   ", shows as "0.00 MHz".
        /// </summary>
        private void UpdateProcessorGroupInfo(bool bUpdateAll, string frequencyText)
        {
            string frequencyOfProcessorText = "0.00 MHz";
            if (!string.IsNullOrEmpty(frequencyText) && !string.IsNullOrWhiteSpace(frequencyText))
            {
                frequencyOfProcessorText = frequencyText;
            }

            try
            {
                if (bUpdateAll)
                {
                    if (null != m_systemInfoMgr)
                    {
                        Norrano.EnvironemntControl.Mainboard.ProcessorInfo cpuInfo = new Norrano.EnvironemntControl.Mainboard.ProcessorInfo();
                        // Reached only with bUpdateAll, so the name query runs once per full
                        // refresh and not on every tick.
                        this.m_systemInfoMgr.GetProcessorInfo(ref cpuInfo);
                        this.processorSummary.Caption = cpuInfo.Name;
                    }
                    else
                    {

                        this.processorSummary.Caption = "unknown";
                    }
                }
                this.processorSummary.ContentEmphasis = frequencyOfProcessorText;
            }
            catch
            {
                // Any failure in the name query or the text assignment resets both lines to
                // "unknown" / "0.00 MHz".
                this.ClearProcessorGroupInfo();
            }
        }

        /// <summary>
        /// Same pattern as the processor summary, with the memory maker as caption.
        /// </summary>
        private void UpdateMemoryGroupInfo(bool bUpdateAll, string frequencyText)
        {
            string frequencyOfMemoryText = "0.00 MHz";
            if (!string.IsNullOrEmpty(frequencyText) && !string.IsNullOrWhiteSpace(frequencyText))
            {
                frequencyOfMemoryText = frequencyText;
            }

            try
            {
                if (bUpdateAll)
                {
                    if (null != m_systemInfoMgr)
                    {
                        Norrano.EnvironemntControl.Memory.MemoryInfoCollection memoryInfos = new Norrano.EnvironemntControl.Memory.MemoryInfoCollection();
                        this.m_systemInfoMgr.GetMemoryInfos(ref memoryInfos);
                        // With no memory modules reported, the method returns before the frequency
                        // line is written, so a full refresh leaves both lines unchanged.
                        if (memoryInfos.Count == 0)
                        {
                            return;
                        }
                        // Only the first module's maker is shown, even when modules differ.
                        this.memorySummary.Caption = memoryInfos[0].Manufacture;
                    }
                    else
                    {
                        this.memorySummary.Caption = "unknown";
                    }
                }
                this.memorySummary.ContentEmphasis = frequencyOfMemoryText;
            }
            catch
            {
                this.ClearMemoryGroupInfo();
            }
        }

        /// <summary>
        /// Picks the graphics source. A discrete GPU module wins. Without one, an Intel processor
        /// shows its integrated graphics, and an AMD or unknown vendor collapses the graphics
        /// summary.
        /// </summary>
        private void UpdateGraphicsGroupInfo(bool bUpdateAll)
        {
            if (null == m_nvidiaGeForceGraphicsMgr && null == m_amdRadeonGraphicsMgr)
            {
                switch (this.ProcessorVendor)
                {
                    case ProcessorVendors.VENDOR_INTEL:
                        {
                            this.UpdateGraphicsGroupInfo4IntergrateGPU(bUpdateAll);
                            break;
                        }
                    case ProcessorVendors.VENDOR_AMD:
                    default:
                        {
                            // Once collapsed, both GPU helpers return early on their Visibility
                            // check, so later ticks leave this summary alone.
                            if (this.graphicsSummary.Visibility == Visibility.Visible)
                            {
                                this.graphicsSummary.Visibility = Visibility.Collapsed;
                            }
                            break;
                        }
                }
            }
            else
            {
                this.UpdateGraphicsGroupInfo4ExternalGPU(bUpdateAll);
            }
        }

        /// <summary>
        /// Reads the name and current engine clock from whichever discrete module was kept. Nvidia
        /// is checked first, and the same order is used in InitExternalGpuObjects.
        /// </summary>
        private void UpdateGraphicsGroupInfo4ExternalGPU(bool bUpdateAll)
        {
            string gpuNameText = "Unknown";
            string frequencyOfGPUText = "0.00 MHz";

            // A fixed en-US culture keeps the number format the same on any system locale. An
            // engine clock of 1500 shows as "1500 MHz".
            System.Globalization.CultureInfo pCI = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            if (null == m_nvidiaGeForceGraphicsMgr && null == m_amdRadeonGraphicsMgr)
            {
                return;
            }

            if (null != m_nvidiaGeForceGraphicsMgr)
            {
                gpuNameText = m_nvidiaGeForceGraphicsMgr.ProductName;

                GraphicsPowerManagementActivityEx gpuNvidiaCurActivity = new GraphicsPowerManagementActivityEx();
                this.m_nvidiaGeForceGraphicsMgr.GetCurrentActivity(ref gpuNvidiaCurActivity);
                frequencyOfGPUText = string.Format(pCI, "{0} MHz", gpuNvidiaCurActivity.EngineClock);
            }
            else if (null != m_amdRadeonGraphicsMgr)
            {
                gpuNameText = m_amdRadeonGraphicsMgr.ProductName;

                GraphicsPowerManagementActivity gpuAmdCurActivity = new GraphicsPowerManagementActivity();
                this.m_amdRadeonGraphicsMgr.GetCurrentActivity(ref gpuAmdCurActivity);
                frequencyOfGPUText = string.Format(pCI, "{0} MHz", gpuAmdCurActivity.EngineClock);
            }
            else
            {
                this.graphicsSummary.Visibility = Visibility.Hidden;
            }

            // A collapsed or hidden summary is not written to, so the query above still runs but
            // its result is dropped.
            if (this.graphicsSummary.Visibility != Visibility.Visible)
                return;

            this.UpdateGraphicsGroupInfo(bUpdateAll, true, gpuNameText, frequencyOfGPUText);
        }

        /// <summary>
        /// Labels the integrated GPU by processor vendor and shows its clock. From
        /// UpdateGraphicsGroupInfo only the Intel case reaches here; the AMD and generic labels
        /// apply to other callers.
        /// </summary>
        private void UpdateGraphicsGroupInfo4IntergrateGPU(bool bUpdateAll)
        {
            string gpuNameText = "Intel GFX";
            string frequencyOfIntergrateGPUText = "0.00 MHz";

            // Skips everything, including the frequency query, while the graphics summary is not
            // visible.
            if (this.graphicsSummary.Visibility != Visibility.Visible)
                return;

            switch (this.ProcessorVendor)
            {
                case ProcessorVendors.VENDOR_INTEL:
                    {
                        gpuNameText = "Intel GFX";
                        break;
                    }
                case ProcessorVendors.VENDOR_AMD:
                    {
                        gpuNameText = "AMD GFX";
                        break;
                    }
                default:
                    {
                        gpuNameText = "GFX";
                        break;
                    }
            }

            // Uses m_systemInfoMgr without a null check. Both callers run only while the manager
            // is set: the tick returns early without it, and InitGroupInfos returns before this
            // point.
            this.m_systemInfoMgr.GetCurrentIntegratedGraphicsFrequency(out frequencyOfIntergrateGPUText);
            this.UpdateGraphicsGroupInfo(bUpdateAll, false, gpuNameText, frequencyOfIntergrateGPUText);
        }

        /// <summary>
        /// Common writer for the graphics summary. It applies the "0.00 MHz" fallback for blank
        /// text, sets the caption only on a full refresh, and sets Category to show discrete or
        /// integrated graphics.
        /// </summary>
        private void UpdateGraphicsGroupInfo(bool bUpdateAll, bool ExternalGPU, string modelName, string frequencyText)
        {
            string frequencyOfGPUText = "0.00 MHz";
            if (!string.IsNullOrEmpty(frequencyText) && !string.IsNullOrWhiteSpace(frequencyText))
            {
                frequencyOfGPUText = frequencyText;
            }
            else
            {
                frequencyOfGPUText = "0.00 MHz";
            }

            try
            {
                // The "Unknown" default shows only when bUpdateAll is true. The tick's fallback
                // call passes an empty name with false, so it changes only the frequency and the
                // category.
                if (string.IsNullOrEmpty(modelName))
                {
                    modelName = "Unknown";
                }

                if (bUpdateAll)
                {
                    this.graphicsSummary.Caption = modelName;
                }
                this.graphicsSummary.ContentEmphasis = frequencyOfGPUText;

                // Category is assigned only when it differs, so ticks that keep the same source
                // leave the property untouched.
                if (ExternalGPU)
                {
                    if (this.graphicsSummary.Category != HardwareComponentCategories.GraphicsCard)
                    {
                        this.graphicsSummary.Category = HardwareComponentCategories.GraphicsCard;
                    }
                }
                else
                {
                    if (this.graphicsSummary.Category != HardwareComponentCategories.IntegratedGraphics)
                    {
                        this.graphicsSummary.Category = HardwareComponentCategories.IntegratedGraphics;
                    }
                }

            }
            catch
            {
                this.ClearGraphicsGroupInfo();
            }
        }

        /// <summary>
        /// Placeholder texts used when a summary cannot be read; each of the four Clear methods
        /// sets both the caption and the frequency line.
        /// </summary>
        private void ClearMotherboardGroupInfo()
        {
            this.motherboardSummary.Caption = "Contoso Motherboard";
            this.motherboardSummary.ContentEmphasis = "BIOS: unknown";
        }

        private void ClearProcessorGroupInfo()
        {
            this.processorSummary.Caption = "unknown";
            this.processorSummary.ContentEmphasis = "0.00 MHz";
        }

        private void ClearMemoryGroupInfo()
        {
            this.memorySummary.Caption = "unknown";
            this.memorySummary.ContentEmphasis = "0.00 MHz";
        }

        private void ClearGraphicsGroupInfo()
        {
            this.graphicsSummary.Caption = "unknown";
            this.graphicsSummary.ContentEmphasis = "0.00 MHz";
        }

        private void ChangeDisplayState4GroupInfo(bool bErrorOccurred)
        {

        }

        /// <summary>
        /// The first Loaded queues the full refresh on the application dispatcher; later Loaded
        /// events, for example after the control is shown again, only restart the timer.
        /// </summary>
        private void ClockMonitorUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bool bSuccess = false;
            try
            {
                // Removing before adding keeps exactly one ShutdownStarted subscription across
                // repeated Loaded/Unloaded cycles, because delegates with the same target and
                // method compare equal.
                this.Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);
                this.Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);

                // HasLoaded is set before queuing, so a second Loaded before the queued work runs
                // does not queue it twice.
                if (this.HasLoaded == false)
                {
                    this.HasLoaded = true;
                    // BeginInvoke runs the hardware queries after this handler returns, not inside
                    // the Loaded event. bSuccess is captured by the lambda and is assigned only
                    // when the lambda runs.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            bSuccess = this.InitGroupInfos();

                            if (true == bSuccess)
                            {
                                this.StartHardwareMonitorTimer();
                            }
                            else
                            {
                                // Clearing the flag lets the next Loaded event retry the full
                                // refresh instead of only trying to start the timer.
                                this.HasLoaded = false;
                            }
                        }
                        catch (Exception oInitEx)
                        {
                            DebugConsole.WriteLine(oInitEx, System.Diagnostics.EventLogEntryType.Error);
                            this.HasLoaded = false;
                            this.StopHardwareMonitorTimer();
                        }
                    }));
                }
                else
                {
                    // Without a manager, for example after a failed frequency read, there is
                    // nothing to poll, so the timer stays off.
                    if (null != m_systemInfoMgr)
                    {
                        this.StartHardwareMonitorTimer();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Error);
                this.StopHardwareMonitorTimer();
            }
        }

        /// <summary>
        /// Stops polling while the control is off screen and drops the shutdown subscription; the
        /// next Loaded adds it again.
        /// </summary>
        void ClockMonitorUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);
                this.StopHardwareMonitorTimer();
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Collapsing stops polling; nothing is done when there is no manager.
        /// </summary>
        private void expanderButton_Collapsed(object sender, RoutedEventArgs e)
        {
            if (null == m_systemInfoMgr)
            {
                return;
            }

            this.StopHardwareMonitorTimer();
        }

        /// <summary>
        /// Expanding restarts polling through the same visibility and null checks as every other
        /// start request.
        /// </summary>
        private void expanderButton_Expanded(object sender, RoutedEventArgs e)
        {
            if (null == m_systemInfoMgr)
            {
                return;
            }

            this.StartHardwareMonitorTimer();
        }

        /// <summary>
        /// Releases the system-info and graphics managers when the dispatcher shuts down. The field
        /// references stay set after Dispose.
        /// </summary>
        void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (null != m_systemInfoMgr)
            {
                m_systemInfoMgr.Dispose();
            }
            if (null != m_graphicsCardControlMgr)
            {
                m_graphicsCardControlMgr.Dispose();
            }
        }

        /// <summary>
        /// The default DispatcherTimer constructor binds to the dispatcher of the thread that
        /// creates it, which here is the thread running the constructor, so ticks run on that
        /// thread and may touch the UI elements.
        /// </summary>
        private void InitHardwareMonitorTimer()
        {
            try
            {
                m_hardwareMonitorDispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                m_hardwareMonitorDispatcherTimer.Tick += new EventHandler(HardwareMonitorDispatcherTimer_Tick);
                m_hardwareMonitorDispatcherTimer.Interval = TimeSpan.FromSeconds(VAL_MAX_SECONDS_UPDATE_CLOCK_INFO);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Starts polling only when all three conditions hold: a manager exists, the control is
        /// neither Collapsed nor Hidden, and the timer exists but is not running. Repeated calls
        /// are therefore harmless.
        /// </summary>
        private void StartHardwareMonitorTimer()
        {
            if (null == m_systemInfoMgr)
            {
                return;
            }

            if (this.Visibility == System.Windows.Visibility.Collapsed
                || this.Visibility == System.Windows.Visibility.Hidden)
            {
                return;
            }

            if (null != m_hardwareMonitorDispatcherTimer
                && false == m_hardwareMonitorDispatcherTimer.IsEnabled)
            {
                m_hardwareMonitorDispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Stops only a running timer, so calling it when the timer is null or already stopped does
        /// nothing.
        /// </summary>
        private void StopHardwareMonitorTimer()
        {
            if (null != m_hardwareMonitorDispatcherTimer
                && true == m_hardwareMonitorDispatcherTimer.IsEnabled)
            {
                m_hardwareMonitorDispatcherTimer.Stop();
            }
        }

        private bool CheckHardwareMonitorTimerRunning()
        {
            bool bRet = false;

            if (null == m_hardwareMonitorDispatcherTimer)
            {
                return bRet;
            }

            bRet = m_hardwareMonitorDispatcherTimer.IsEnabled;

            return bRet;
        }

        //On UI Thread
        private void HardwareMonitorDispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Refreshes only the frequency lines, with the captions untouched. Processor and
            // memory share one try block and graphics has its own, so a GPU query failure does not
            // block the other two readings.
            string frequencyOfProcessorText = string.Empty;
            string frequencyOfIntergrateGPUText = string.Empty;

            string frequencyOfApertureText = string.Empty;
            string frequencyOfMemoryText = string.Empty;
            System.Globalization.CultureInfo pCI = null;

            if (null == m_systemInfoMgr)
            {
                return;
            }

            try
            {

                pCI = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

                this.m_systemInfoMgr.GetCurrentProcessorFrequency(out frequencyOfProcessorText, out frequencyOfIntergrateGPUText, out frequencyOfApertureText, out frequencyOfMemoryText);

                // The comparison ignores case, so a reading of "0.00 MHz" matches "0.00 MHZ" and
                // is skipped, keeping the last nonzero value on screen.
                if (string.Compare(frequencyOfProcessorText, "0.00 MHZ", true, pCI) != 0)
                {
                    this.UpdateProcessorGroupInfo(false, frequencyOfProcessorText);
                }

                if (string.Compare(frequencyOfMemoryText, "0.00 MHZ", true, pCI) != 0)
                {
                    this.UpdateMemoryGroupInfo(false, frequencyOfMemoryText);
                }
            }
            catch
            {
                // When the frequency read throws, both summaries show "0.00 MHz" until a later
                // tick succeeds.
                this.UpdateProcessorGroupInfo(false, "0.00 MHz");
                this.UpdateMemoryGroupInfo(false, "0.00 MHz");
            }

            try
            {
                this.UpdateGraphicsGroupInfo(false);
            }
            catch
            {
                // Fallback for a failed GPU refresh: blank name and bUpdateAll false, so the
                // caption stays, the frequency shows "0.00 MHz" and the category is set to
                // IntegratedGraphics.
                this.UpdateGraphicsGroupInfo(false, false, string.Empty, "0.00 MHz");
            }
        }
    }
}
