/*
 * Plays a networked game between this process, as host, and a second host process that joins over
 * a loopback port. The test moves the two sides in turn and reads the client's console output to
 * know what it shows. It checks turn order, scoring, replay and abort.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using _4Wins;
using Xunit;

namespace Tests
{
	public class OnlineTests
	{
		/// <summary>
		/// Appended by the output-reading thread, so every access takes its lock.
		/// </summary>
		private readonly StringBuilder m_ClientScreen = new StringBuilder();
		private Process m_Client;

		// The client is another host, in its own process: the engine's state is the process's.
		private void StartClient(int port)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "Host.dll game --join " + port);
			start.WorkingDirectory = AppContext.BaseDirectory;
			start.RedirectStandardInput = start.RedirectStandardOutput = true;
			m_Client = Process.Start(start);
			m_Client.OutputDataReceived += (sender, e) => { lock (m_ClientScreen) { m_ClientScreen.AppendLine(e.Data); } };
			m_Client.BeginOutputReadLine();
		}

		private void Client(string command, string shows)
		{
			lock (m_ClientScreen)
			{
				// Clearing first means Until only matches output produced after this command.
				m_ClientScreen.Clear();
			}
			m_Client.StandardInput.WriteLine(command);
			Play.Until(() => { lock (m_ClientScreen) { return m_ClientScreen.ToString().Contains(shows); } }, 10);
		}

		[Fact]
		public void TwoHostsPlayAGameReplayAndAbort()
		{
			// Port 0 lets the OS pick a free port; the listener is stopped again so the host can
			// bind that port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			StartClient(port);
			try
			{
				Playground server = Play.Start("game", "--host", port.ToString());
				Assert.Equal("First Online Game", Play.Label("Description"));
				Client("wait 1", "First Online Game");
				for (int z = 0; z < 3; z++)
				{
					// out of turn: nothing happens
					Client("tap 2 0 " + z, "turn: Player1");
					Assert.Equal(FieldState.Empty, Play.Field(2, 0, z));
					Host.Execute("tap 0 0 " + z);
					Client("wait 1", "turn: Player2");
					Client("tap 1 0 " + z, "turn: Player1");
					Assert.Equal(FieldState.Player2, Play.Field(1, 0, z));
				}
				Host.Execute("tap 0 0 3");
				Client("wait 0.5", "Result: You lost");
				Assert.Equal("You won", Play.Label("Result"));
				// (10 + 57 free fields) x 4
				Assert.Equal(268, server.PointsWon);
				// The losing client shows the 10 points of a loss.
				Client("wait 0.1", "Points: 10 points");

				Host.Execute("press Replay");
				// Replay needs both sides: after the server's press, the client shows a green
				// Replay label, and its own press starts a new game with Player2 to move.
				Client("wait 0.1", "Animation/UILabel: Replay [green]");
				Client("press Replay", "turn: Player2");
				Play.Until(() => Play.Playground() != server && Play.Playground().Playfield != null, 3);
				Assert.Contains("turn: Player2", Host.Render());

				// Written directly rather than through Client, since the client exits; the server
				// then shows "Game ended" and 10 points.
				m_Client.StandardInput.WriteLine("press Abort");
				Play.Until(() => Play.Label("Result") == "Game ended", 5);
				Assert.Equal(10, Play.Playground().PointsWon);
				Assert.True(m_Client.WaitForExit(5000));
				Host.Execute("press Back");
				Assert.True(Host.Ended);
			}
			finally
			{
				// Disconnects and kills a still-running client so that a failed test leaves no
				// process behind.
				uLink.Network.Disconnect(0);
				if (!m_Client.HasExited)
				{
					m_Client.Kill();
				}
			}
		}
	}
}
