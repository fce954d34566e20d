/*
 * Produces AutoSupport sections live by running one CLI command per section title against a
 * storage system. A static table maps each title to its command. GetSectionContentByName looks up
 * the command, wraps it in a node-run prefix when the system is in cluster mode, and returns the
 * runner's raw output. The cluster-mode check runs once, in the constructor, by issuing the
 * SYSCONFIG-A command and inspecting the reply. StorageSystemAccessDetails carries the host,
 * credentials, transport and node name that every command uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaldaLor.Synergy.Asup.Fetch
{
  /// <summary>
  ///   Provides content for specific AutoSupport file sections from 
  ///   an OnTap storage system.
  /// </summary>
  public class ProvidesAsupSectionContentFromStorageSystem : ProvidesAsupSectionContent
  {
    bool clusterMode;

    /// <summary>
    /// The keys of this table are also the complete list of sections this provider offers, and two
    /// titles may share one command.
    /// </summary>
    static ProvidesAsupSectionContentFromStorageSystem()
    {
      CommandsBySectionTitle = new Dictionary<string, string>();
      CommandsBySectionTitle["AGGR-SHOW_SPACE"] = "aggr show_space";
      CommandsBySectionTitle["AGGR-STATUS"] = "aggr status -v";
      CommandsBySectionTitle["CIFS-DOMAININFO"] = "cifs domaininfo";
      CommandsBySectionTitle["CIFS-SHARES"] = "cifs shares";
      CommandsBySectionTitle["DF"] = "df";
      CommandsBySectionTitle["DF-A"] = "df -A";
      CommandsBySectionTitle["DF-R"] = "df -r";
      CommandsBySectionTitle["DF-S"] = "df -s";
      CommandsBySectionTitle["ENVIRONMENT"] = "environment status all";
      CommandsBySectionTitle["EXPORTS"] = "exportfs";
      CommandsBySectionTitle["FC-DEVICE-MAP"] = "fcstat device_map";
      CommandsBySectionTitle["FCP-CFMODE"] = "fcp show cfmode";
      CommandsBySectionTitle["FCP-INITIATOR-STATUS"] = "fcp show initiator -v";
      CommandsBySectionTitle["FCP-TARGET-ADAPTERS"] = "fcp show adapter -v";
      CommandsBySectionTitle["FCP-TARGET-CONFIGURATION"] = "fcp config";
      CommandsBySectionTitle["IFCONFIG-A"] = "ifconfig -a";
      CommandsBySectionTitle["INITIATOR-GROUPS"] = "igroup show -v";
      CommandsBySectionTitle["ISCSI-PORTALS"] = "iscsi portals show";
      CommandsBySectionTitle["ISCSI-TARGET-PORTALS"] = "iscsi tpgroup show";
      CommandsBySectionTitle["LUN-CONFIGURATION"] = "lun show -v";
      CommandsBySectionTitle["OPTIONS"] = "options";
      CommandsBySectionTitle["QTREE-STATUS"] = "qtree status";
      CommandsBySectionTitle["RC"] = "rdfile /etc/rc";
      CommandsBySectionTitle["SIS-STAT"] = "sis status";
      CommandsBySectionTitle["SIS-STAT-L"] = "sis status -l";
      CommandsBySectionTitle["SIS-STATUS-L"] = "sis status -l";
      CommandsBySectionTitle["SNAP-LIST-N"] = "snap list -n";
      CommandsBySectionTitle["SNAP-RESERVE"] = "snap reserve";
      CommandsBySectionTitle["SNAP-RESERVE-A"] = "snap reserve -A";
      CommandsBySectionTitle["SNAP-SCHED"] = "snap sched";
      CommandsBySectionTitle["SNAP-SCHED-A"] = "snap sched -A";
      CommandsBySectionTitle["SNAPMIRROR-DESTINATIONS"] = "snapmirror destinations -s";
      CommandsBySectionTitle["SNAPMIRROR-STATUS"] = "snapmirror status -l";
      CommandsBySectionTitle["SNAPVAULT-DESTINATIONS"] = "snapvault destinations";
      CommandsBySectionTitle["SNAPVAULT-SNAP-SCHED"] = "snapvault snap sched";
      CommandsBySectionTitle["SNAPVAULT-STATUS-B"] = "snapvault status -b";
      CommandsBySectionTitle["SNAPVAULT-STATUS-C"] = "snapvault status -c";
      CommandsBySectionTitle["SNAPVAULT-STATUS-L"] = "snapvault status -l";
      CommandsBySectionTitle["SOFTWARE-LICENSES"] = "license";
      CommandsBySectionTitle["STORAGE"] = "storage show";
      CommandsBySectionTitle["SYSCONFIG-A"] = "sysconfig -a";
      CommandsBySectionTitle["SYSCONFIG-D"] = "sysconfig -d";
      CommandsBySectionTitle["SYSCONFIG-HARDWARE-IDS"] = "sysconfig -D";
      CommandsBySectionTitle["SYSCONFIG-M"] = "sysconfig -m";
      CommandsBySectionTitle["SYSCONFIG-R"] = "sysconfig -r";
      CommandsBySectionTitle["UNOWNED-DISKS"] = "disk show -n";
      CommandsBySectionTitle["VFILERS"] = "vfiler status -a";
      CommandsBySectionTitle["VOL-STATUS"] = "vol status -v";
    }

    public ProvidesAsupSectionContentFromStorageSystem(
      StorageSystemAccessDetails accessDetails )
    {
      // AccessDetails and CommandRunner must both be set before CheckIfSystemIsClusterMode, which
      // uses them. Its result is fixed for the object's lifetime and always comes from the default
      // runner. Any exception from that first command escapes the constructor.
      AccessDetails = accessDetails;
      CommandRunner = new RunsCommandsAgainstStorageSystems();
      clusterMode = CheckIfSystemIsClusterMode();
    }

    public static Dictionary<string, string> CommandsBySectionTitle
    {
      get; private set;
    }

    public StorageSystemAccessDetails AccessDetails
    {
      get; private set;
    }

    public IRunCommandsAgainstStorageSystems CommandRunner { get; set; }

    protected override string GetProviderNoun()
    {
      return "storage system";
    }

    protected override IEnumerable<string> GetAvailableSectionNames()
    {
      return CommandsBySectionTitle.Keys.AsEnumerable();
    }

    protected override string GetSectionContentByName(string name)
    {
      // Unknown titles give null instead of throwing.
      if (!CommandsBySectionTitle.ContainsKey(name)) return null;

      var command = CommandsBySectionTitle[name];
      if (clusterMode)
      {
        // For example, with NodeName "n1", "df" becomes "system node run -node n1 df".
        command = "system node run -node " + AccessDetails.NodeName + " " + command;
      }
      return CommandRunner.RunCommand(AccessDetails, command);
    }

    private bool CheckIfSystemIsClusterMode()
    {
      var command = CommandsBySectionTitle["SYSCONFIG-A"];
      var content = CommandRunner.RunCommand(AccessDetails, command);
      // Output containing this error text means the plain sysconfig command was rejected, and that
      // is taken as cluster mode; any other output counts as not cluster mode.
      if (content.Contains("Error: \"sysconfig\" is not a recognized command"))
      return true;
      return false;
    }

    protected override string GetDistinctUserFriendlyIdentifier()
    {
      return AccessDetails.HostName;
    }

    protected override string GetShortUserFriendlyIdentifier()
    {
      // Names of up to 15 characters are kept whole. Longer names are cut at the first dot, so
      // "abcdefg.hijkl.mnopq" (19 characters) gives "abcdefg", and a long name with no dot comes
      // back unchanged.
      if (AccessDetails.HostName.Length <= 15)
      {
        return AccessDetails.HostName;
      }

      return AccessDetails.HostName.Split('.').First();
    }

    protected override DateTime GetGenerationDate()
    {
      // Live output has no stored timestamp, so the time of the fetch is used.
      return DateTime.Now;
    }

    protected override string GetDisplayableComment()
    {
      return "Fetched from live storage system";
    }
  }

  /// <summary>
  ///   Host access details for a given storage controller.
  /// </summary>
  public struct StorageSystemAccessDetails
  {
    /// <summary>
    /// Used as the NaServer target and as both of the provider's identifiers.
    /// </summary>
    public string HostName;

    public string UserName;

    /// <summary>
    /// When UserName and Password are both null or empty, RunsCommandsAgainstStorageSystems uses
    /// certificate authentication.
    /// </summary>
    public string Password;

    /// <summary>
    /// Null, empty or "http" in any letter case selects HTTP, and "https" selects HTTPS; any other
    /// value makes RunCommand throw ArgumentOutOfRangeException.
    /// </summary>
    public string Transport;

    /// <summary>
    ///   Note - when in Cluster Mode we are running the commands from the node specified for the filer to return AutoSupport data
    /// </summary>
    public bool ClusterMode;

    public string NodeName;
  }

  /// <summary>
  ///   Error status that IRunCommandsAgainstStorageSystems uses to 
  ///   communicate to the client why a command could or couldn't be run.
  /// </summary> 
  public enum CommandRunnerExceptionStatus
  {
    NameResolutionFailure,
    AuthenticationFailed,
    TimeOut,
    ConnectFailure,
    UserRoleLacksRequiredCapability,
    /// <summary>
    /// Used for an HTTP protocol error whose Server header does not start with "GaldaLor/".
    /// </summary>
    NotAStorageSystem,
    ApiNotAvailableOnThisTransport
  }
}
