/*
 * Runs storage-system CLI commands through the API library's system-cli call and returns their
 * text output. Library and network failures are turned into CommandRunnerException with a
 * CommandRunnerExceptionStatus. RunCommand first makes sure the cached NaServer matches the given
 * access details, then wraps the command's words as arg elements, invokes the call and reads
 * cli-output. A reply starting "Permission denied," is reported as a missing capability.
 * Authentication and web-level errors are mapped to statuses, and other library errors are
 * rethrown unchanged.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GaldaLor.Manage;

namespace GaldaLor.Synergy.Asup.Fetch
{
  /// <summary>
  ///   Runs commands against a unit of storage using tools provided by the
  ///   OnTap API.
  /// </summary>
  public class RunsCommandsAgainstStorageSystems :
    IRunCommandsAgainstStorageSystems
  {
    /// <summary>
    /// Reused across calls and replaced only when the access details change.
    /// </summary>
    NaServer server;

    StorageSystemAccessDetails lastAccessDetails;

    public RunsCommandsAgainstStorageSystems()
    {
      lastAccessDetails =
        new StorageSystemAccessDetails
        {
          HostName = string.Empty,
          Password = string.Empty,
          UserName = string.Empty,
          Transport = string.Empty
        };
    }

    public string RunCommand(
      StorageSystemAccessDetails accessDetails, string command)
    {
      // This runs outside the try, so a bad transport's ArgumentOutOfRangeException reaches the
      // caller unconverted.
      RefreshServerObject(accessDetails);

      try
      {
        var element =
          BuildCommandElementFromString(command);

        var result = server.InvokeElem(element);

        var content = GetCliOutput(result);

        var hasRoleFailure =
          CliOutputIndicatesRoleMissingRequiredCapability(content);
        if (hasRoleFailure)
        {
          var message = string.Format(
            "User lacks capability to run command: {0}", command);

          throw new CommandRunnerException(
            CommandRunnerExceptionStatus.UserRoleLacksRequiredCapability,
            message);
        }

        return content;
      }
      catch (NaAuthException exception)
      {
        throw new CommandRunnerException(
          CommandRunnerExceptionStatus.AuthenticationFailed,
          exception.Message,
          exception);
      }
      catch (NaException exception)
      {
        HandleWebExceptions(exception);

        // Reached only when the NaException wraps no WebException, because HandleWebExceptions
        // throws in every other case; a bare throw keeps the original stack trace.
        throw;
      }
    }

    private static void HandleWebExceptions(NaException ex)
    {
      var webException = ex.InnerException as WebException;

      if (webException == null)
      {
        return;
      }

      // Every call to throwIt ends the method there.
      Action<CommandRunnerExceptionStatus> throwIt =
        commandExceptionStatus =>
          { throw new CommandRunnerException(commandExceptionStatus, ex.InnerException.Message, ex); };


      // A socket-level timeout is checked before any WebException status value.
      if (webException.InnerException is SocketException && ((SocketException)webException.InnerException).SocketErrorCode == SocketError.TimedOut)
      { throwIt(CommandRunnerExceptionStatus.TimeOut); }


      Action<WebExceptionStatus, CommandRunnerExceptionStatus> checkStatus =
        (webExceptionStatus, commandExceptionStatus) =>
          { if (webException.Status.Equals(webExceptionStatus)) throwIt(commandExceptionStatus); };

      checkStatus( WebExceptionStatus.NameResolutionFailure, CommandRunnerExceptionStatus.NameResolutionFailure);
      checkStatus( WebExceptionStatus.Timeout, CommandRunnerExceptionStatus.TimeOut);
      checkStatus( WebExceptionStatus.ConnectFailure, CommandRunnerExceptionStatus.ConnectFailure ); 

      // A protocol error means an HTTP server answered. Its Server header tells apart a GaldaLor
      // server that lacks the API on this transport from some other host.
      if (webException.Status == WebExceptionStatus.ProtocolError)
      {
        var header = webException.Response.Headers["Server"];

        if (!string.IsNullOrEmpty(header) && header.StartsWith("GaldaLor/"))
        {
          throw new CommandRunnerException(
            CommandRunnerExceptionStatus.ApiNotAvailableOnThisTransport,
            "API not available on this transport.", ex);
        }

        throw new CommandRunnerException(
          CommandRunnerExceptionStatus.NotAStorageSystem,
          "Host does not appear to be a GaldaLor storage system.", ex);
      }

      // Any other web status is reported as a connection failure.
      throw new CommandRunnerException(
        CommandRunnerExceptionStatus.ConnectFailure,
        ex.InnerException.Message, ex);
    }

    private static NaElement BuildCommandElementFromString(string command)
    {
      const char separator = ' ';
      var args = new NaElement("args");
      // For example, "aggr status -v" gives the three arg children "aggr", "status" and "-v"; two
      // adjacent spaces would add an empty arg.
      foreach (var s in command.Split(separator))
      {
        args.AddNewChild("arg", s);
      }
      var element = new NaElement("system-cli");
      element.AddChildElement(args);
      return element;
    }

    private static bool CliOutputIndicatesRoleMissingRequiredCapability(
      string content)
    {
      return content.StartsWith("Permission denied,");
    }

    private static string GetCliOutput(NaElement result)
    {
      return result.GetChildByName("cli-output").GetContent();
    }

    private void RefreshServerObject(StorageSystemAccessDetails accessDetails)
    {
      // The struct's default Equals compares every field, so a change to any field, NodeName
      // included, rebuilds the server.
      if (lastAccessDetails.Equals(accessDetails))
      {
        return;
      }

      server = new NaServer(accessDetails.HostName, 1, 0);
      // Certificate authentication is used only when the user name and password are both null or
      // empty.
      var authStyle = string.IsNullOrEmpty(accessDetails.UserName)
                      && string.IsNullOrEmpty(accessDetails.Password)
                        ? NaServer.AUTH_STYLE.CERTIFICATE
                        : NaServer.AUTH_STYLE.LOGIN_PASSWORD;
      server.Style = authStyle;
      server.SetAdminUser(accessDetails.UserName, accessDetails.Password);
      if (string.IsNullOrEmpty(accessDetails.Transport)
          || accessDetails.Transport.ToLower().Equals("http"))
      {
        server.TransportType = NaServer.TRANSPORT_TYPE.HTTP;
      }
      else if (accessDetails.Transport.ToLower().Equals("https"))
      {
        server.TransportType = NaServer.TRANSPORT_TYPE.HTTPS;
      }
      else
      {
        throw new ArgumentOutOfRangeException(
          "accessDetails", "transport must be HTTP or HTTPS");
      }

      // Recorded last, so after a rejected transport the old details stay, and the next call tries
      // again.
      lastAccessDetails = accessDetails;
    }
  }

  /// <summary>
  ///   Runs commands against a unit of storage.
  /// </summary>
  public interface IRunCommandsAgainstStorageSystems
  {
    /// <summary>
    /// ProvidesAsupSectionContentFromStorageSystem calls this for every section fetch and for its
    /// cluster-mode check.
    /// </summary>
    string RunCommand(
      StorageSystemAccessDetails accessDetails, string command);
  }
}
