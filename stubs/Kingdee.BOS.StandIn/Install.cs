// Stand-in for the platform's package-installation entities (Kingdee.BOS.Install.Core): import,
// start and install arguments and results, messages raised through AddedMsg, install logs.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Kingdee.BOS.Install.Core
{
    public enum OpeResult { Success = 0, Fail = 1, Warning = 2 }

    public enum MsgType { Info = 0, Warning = 1, Error = 2 }

    public enum SiteInfoType { Resource = 0, Definition = 1, Install = 2 }

    public class Msg
    {
        public string Text { get; set; }
        public MsgType Type { get; set; }
        public string Group { get; set; }

        public override string ToString()
        {
            return string.Format("[{0}] {1}", Type, Text);
        }
    }

    public class AddedMsgEventArgs : EventArgs
    {
        public Msg Msg { get; set; }
    }

    public delegate void AddedMsgEventHandler(object sender, AddedMsgEventArgs e);

    /// <summary>Shared shape of the results that report progress messages.</summary>
    public class MsgResult
    {
        public event AddedMsgEventHandler AddedMsg;

        public OpeResult Result { get; set; }
        public int Progress { get; set; }
        public bool Completed { get; set; }
        public List<Msg> ResultMsgs { get; set; } = new List<Msg>();

        public void AddMsg(int progress, Msg msg)
        {
            Progress = progress;
            ResultMsgs.Add(msg);
            RaiseAddedMsg(msg);
        }

        public void RaiseAddedMsg(Msg msg)
        {
            AddedMsg?.Invoke(this, new AddedMsgEventArgs { Msg = msg });
        }
    }

    public class ImportResult : MsgResult { }

    public class StartResult : MsgResult { }

    public class InstallationResult : MsgResult { }

    public class ImportArg
    {
        public string PkgUri { get; set; }
        public List<string> NeedImportPkgs { get; set; } = new List<string>();
        [JsonIgnore]
        public ImportResult Result { get; set; }
        /// <summary>The installation this import is part of; its result hears the import's messages too.</summary>
        [JsonIgnore]
        public InstallationArg Installation { get; set; }
    }

    public class StartPkgInfo
    {
        public string PkgId { get; set; }
    }

    public class SiteInfo
    {
        public string HostName { get; set; }
        public string SiteName { get; set; }
        public string VDName { get; set; }
        public string DataCenterId { get; set; }
    }

    public class InstallItem
    {
        public List<string> DataCenterIds { get; set; } = new List<string>();
        public List<SiteInfo> DeployItems { get; set; } = new List<SiteInfo>();
    }

    public class StartArg
    {
        public event AddedMsgEventHandler AddedMsg;

        public string BatchNum { get; set; }
        public bool IgnoreWarning { get; set; }
        public bool NeedSignature { get; set; }
        public string Invoker { get; set; }
        public InstallItem InstallItem { get; set; }
        public List<StartPkgInfo> PkgIds { get; set; } = new List<StartPkgInfo>();
        [JsonIgnore]
        public StartResult Result { get; set; }

        public void RaiseAddedMsg(Msg msg)
        {
            AddedMsg?.Invoke(this, new AddedMsgEventArgs { Msg = msg });
        }
    }

    public class InstallationArg
    {
        public string BatchNum { get; set; }
        public bool IgnoreWarning { get; set; }
        private ImportArg importArg;
        public ImportArg ImportArg
        {
            get { return importArg; }
            set { importArg = value; if (value != null) value.Installation = this; }
        }
        public StartArg StartArg { get; set; }
        [JsonIgnore]
        public InstallationResult Result { get; set; }
    }

    public class InstallLogArg
    {
        public string InstallID { get; set; }
        public string Message { get; set; }
        public string LogType { get; set; }
        public int Level { get; set; }
        public string Title { get; set; }
        public string Milestone { get; set; }
        public string DCItem { get; set; }
    }

    public class Manifest
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class CompositePackage
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class InstalledPackage
    {
        public string DataCenterId { get; set; }
        public string PkgId { get; set; }
        public DateTime InstallTime { get; set; }
    }

    public class DeployItem
    {
        public string DataCenterId { get; set; }
        public string HostName { get; set; }
        public string SiteName { get; set; }
        public string DisplayName { get; set; }
    }

    public class KDSite
    {
        public string Computer { get; set; }
        public string Ip { get; set; }
        public string Url { get; set; }
        public string VDName { get; set; }
        public string SiteName { get; set; }
    }

    public class PreInstallArg
    {
        public string InstallID { get; set; }
        public List<string> DataCenterIds { get; set; } = new List<string>();
    }

    public class BeginInstallArg
    {
        public string InstallID { get; set; }
    }

    public class ReportInstallerArg
    {
        public string InstallID { get; set; }
        public string Message { get; set; }
    }

    public class CompleteInstallArg
    {
        public string InstallID { get; set; }
        public bool Successful { get; set; }
    }

    /// <summary>Shared shape of the install-log answers.</summary>
    public class InstallLogRet
    {
        public string InstallID { get; set; }
        public bool Successful { get; set; }
        public int LogCount { get; set; }
    }

    public class PreInstallRet : InstallLogRet { }

    public class BeginInstallRet : InstallLogRet { }

    public class ReportInstallRet : InstallLogRet { }

    public class CompleteInstallRet : InstallLogRet { }
}
