/*
 * Declares the possible session connection states and two parameterless delegate types, so
 * handlers for state or profile changes receive no arguments.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Connection.Server;
using NordeVan.User.Auth;
using NordeVan.Sdata;
using System.Windows.Forms;

namespace NordeVan.User
{
	public enum SessionState { CONNECTING, CONNECTED, ABORTED, UNAUTHORIZED, DISCONNECTED };
	public delegate void SessionStateChangedHandler();
	public delegate void UserProfileChangedHandler();
}
