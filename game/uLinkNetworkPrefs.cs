/*
 * Applies fixed uLink network, master server and logging settings in a static constructor. The
 * runtime runs it once, the first time the class is accessed. Several float settings are built
 * from raw bytes with BitConverter.ToSingle, which reads them in the machine's byte order.
 */
using System;
using uLink;

public static class uLinkNetworkPrefs
{
  static uLinkNetworkPrefs()
  {
    Network.symmetricKeySize = 128;
    Network.incomingPassword = "";
    Network.maxManualViewIDs = 1000;
    Network.sendRate = BitConverter.ToSingle(new Byte[] { 255, 255, 111, 65 }, 0);
    Network.trackRate = BitConverter.ToSingle(new Byte[] { 0, 0, 0, 64 }, 0);
    Network.trackMaxDelta = BitConverter.ToSingle(new Byte[] { 0, 0, 0, 0 }, 0);
    Network.isAuthoritativeServer = false;
    Network.minimumAllocatableViewIDs = 1000;
    Network.minimumUsedViewIDs = 1;
    Network.useRedirect = false;
    Network.redirectIP = "";
    Network.redirectPort = 0;
    Network.useDifferentStateForOwner = true;
    Network.rpcTypeSafe = RPCTypeSafe.OnlyByName;
    Network.useProxy = false;
    Network.requireSecurityForConnecting = false;
    // These set the simulated bandwidth, packet loss, duplication and latency.
    Network.emulation.maxBandwidth = BitConverter.ToSingle(new Byte[] { 0, 0, 0, 0 }, 0);
    Network.emulation.chanceOfLoss = BitConverter.ToSingle(new Byte[] { 0, 0, 0, 0 }, 0);
    Network.emulation.chanceOfDuplicates = BitConverter.ToSingle(new Byte[] { 0, 0, 0, 0 }, 0);
    Network.emulation.minLatency = BitConverter.ToSingle(new Byte[] { 0, 0, 0, 0 }, 0);
    Network.emulation.maxLatency = BitConverter.ToSingle(new Byte[] { 0, 0, 0, 0 }, 0);
    MasterServer.comment = "";
    MasterServer.dedicatedServer = false;
    MasterServer.gameLevel = "";
    MasterServer.gameMode = "";
    MasterServer.gameName = "";
    MasterServer.gameType = "";
    MasterServer.ipAddress = "unitypark.dyndns.org";
    MasterServer.password = "";
    // Constants.MASTERSERVER_PORT holds the same number, but this is a separate literal, so
    // changing one doesn't change the other.
    MasterServer.port = 23466;
    MasterServer.updateRate = BitConverter.ToSingle(new Byte[] { 205, 204, 76, 60 }, 0);
    // Only messages at Warning level and above pass, and every log category's flags are set to
    // None.
    NetworkLog.minLevel = NetworkLogLevel.Warning;
    NetworkLog.errorFlags = NetworkLogFlags.None;
    NetworkLog.warningFlags = NetworkLogFlags.None;
    NetworkLog.infoFlags = NetworkLogFlags.None;
    NetworkLog.debugFlags = NetworkLogFlags.None;
  }
}
