/*
 * Shared lobby constants: the server address and port, plus the result codes a login attempt can
 * report.
 */
using System;
using UnityEngine;

public static class LobbyCommon
{
	internal const String LOBBY_IP = "203.0.113.10";
	internal const int LOBBY_PORT = 40001;

	public enum LoginResult
	{
		Success,
		AccountNotFound,
		WrongPassword,
		AccountSystemOffline,
		AccountExists
	}
}
