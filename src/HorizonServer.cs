/*
 * Wraps a native server object in a managed class. The constructor builds a NativeServer for an
 * address and registers OnEventCallback with the native library, so native events for that server
 * arrive in that one method. Each query property and command method passes mServer's pointer to
 * one NativeApi function, converts the result where needed, and keeps the instance alive until the
 * call returns. OnEventCallback turns each event code and its untyped argument into a managed
 * value, then raises it on the matching HorizonEventT property; the getters and the dispatcher
 * share the same backing fields. Disposal ends the callback registration before it releases the
 * native server.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
	internal partial class HorizonServer : IHorizonServer, IDisposable
	{
		/// <summary>
		/// Cdecl sets how native code calls a function pointer made from a delegate of this type.
		/// The parameter list and int return match OnEventCallback exactly, so the two signatures
		/// must change together.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public unsafe delegate int EventCallbackDelegate(ServerBlock* server, HzEvent @event, void* arg, ulong argSize, void* clientData);

		/// <summary>
		/// Owns the native server. Its op_MemberSelection() result is the pointer handed to every
		/// NativeApi call in this class, and Dispose(true) releases it last.
		/// </summary>
		private readonly NativeServer mServer;

		/// <summary>
		/// Built from OnEventCallback. GetFunction() supplies the pointer that is registered with
		/// native code, and Token stores what registration returned. DisposeNative clears this
		/// field.
		/// </summary>
		private ServerCallbackHandle mEventCallback;

		/// <summary>
		/// Backing field for Connecting. Like every other HorizonEventT field, its property getter
		/// passes it by reference to GetEvent, and OnEventCallback reaches it through that getter.
		/// </summary>
		private HorizonEventT<IHorizonServer> mConnecting;

		private HorizonEventT<IHorizonServer> mConnected;

		private HorizonEventT<IHorizonServer> mHandoff;

		/// <summary>
		/// Raised with a message string decoded from the event argument, not with a server
		/// reference.
		/// </summary>
		private HorizonEventT<string> mConnectionFailed;

		/// <summary>
		/// Raised with a HorizonAuthentication built from the AuthenticationInfo pointer that the
		/// native event carries.
		/// </summary>
		private HorizonEventT<IHorizonAuthentication> mAuthenticationRequired;

		private HorizonEventT<IHorizonServer> mAuthenticating;

		private HorizonEventT<string> mAuthenticationFailed;

		private HorizonEventT<IHorizonServer> mLoggedIn;

		private HorizonEventT<IHorizonServer> mLoading;

		private HorizonEventT<string> mLoaded;

		private HorizonEventT<string> mIconReady;

		private HorizonEventT<IHorizonServer> mFileInstallInfoAllReady;

		/// <summary>
		/// Carries one HorizonInstallationInfo per FileInstallDone event, built from the native
		/// installation struct.
		/// </summary>
		private HorizonEventT<IHorizonInstallationInfo> mFileInstallDone;

		private HorizonEventT<IHorizonServer> mFileInstallAllDone;

		private HorizonEventT<IHorizonServer> mAllIconsReady;

		private HorizonEventT<IHorizonServer> mLocked;

		private HorizonEventT<IHorizonServer> mUnlocking;

		private HorizonEventT<IHorizonServer> mUnlocked;

		private HorizonEventT<IHorizonEntitlement> mLaunching;

		private HorizonEventT<string> mLaunchFailed;

		private HorizonEventT<string> mPrelaunchFailed;

		private HorizonEventT<IHorizonServer> mLaunchDone;

		private HorizonEventT<IHorizonServer> mLoggingOut;

		private HorizonEventT<string> mLogoutRequired;

		private HorizonEventT<IHorizonServer> mLoggedOut;

		private HorizonEventT<IHorizonServer> mDisconnected;

		private HorizonEventT<IHorizonSession> mSessionCreated;

		private HorizonEventT<IHorizonServer> mSessionConnected;

		/// <summary>
		/// The payload wraps an HzSessionTrueSSOUnlock pointer taken from the event argument.
		/// </summary>
		private HorizonEventT<HorizonSessionTrueSSOUnlock> mSessionTrueSSOUnlock;

		private HorizonEventT<IHorizonSession> mSessionEnded;

		private HorizonEventT<IHorizonServer> mIdleTimeoutWarning;

		private HorizonEventT<IHorizonServer> mIdleTimeout;

		/// <summary>
		/// The payload wraps the native HzBrokerSessionTimeoutWarning struct, while the later
		/// BrokerSessionTimeout event carries only a string.
		/// </summary>
		private HorizonEventT<HorizonBrokerSessionTimeoutWarning> mBrokerSessionTimeoutWarning;

		private HorizonEventT<string> mBrokerSessionTimeout;

		/// <summary>
		/// The payload wraps a NativeShortcuts pointer. ShortcutsUninstalled, by contrast, carries
		/// no data.
		/// </summary>
		private HorizonEventT<HorizonShortcuts> mShortcutsInstalled;

		private HorizonEventT<IHorizonServer> mShortcutsUninstalled;

		private HorizonEventT<IHorizonServer> mSmartCardRemoved;

		/// <summary>
		/// The payload is built from an HzSwitchProtocolInfo struct at the event argument.
		/// </summary>
		private HorizonEventT<HorizonSwitchProtocolInfo> mLaunchSwitchProtocol;

		/// <summary>
		/// The payload is built from an HzLaunchRetryInfo struct at the event argument.
		/// </summary>
		private HorizonEventT<HorizonLaunchRetryInfo> mLaunchRetry;

		private HorizonEventT<string> mBrokerErrorConfiguration;

		private HorizonEventT<string> mBrokerErrorKillSession;

		private HorizonEventT<string> mBrokerErrorNotAuthenticated;

		private HorizonEventT<string> mBrokerErrorNotEntitled;

		private HorizonEventT<string> mServerErrorNotInCompliance;

		private HorizonEventT<string> mErrorWarning;

		private HorizonEventT<string> mErrorGeneral;

		/// <summary>
		/// Registration and unregistration both carry HorizonAppExtensions built from the same
		/// native struct type.
		/// </summary>
		private HorizonEventT<HorizonAppExtensions> mAppAssociationRegistered;

		private HorizonEventT<HorizonAppExtensions> mAppAssociationUnregistered;

		/// <summary>
		/// The payload wraps a CdkCertificateError pointer. GetCertificateState offers a separate,
		/// polled view of certificate status.
		/// </summary>
		private HorizonEventT<IHorizonCertificateError> mCertificateError;

		private HorizonEventT<string> mTunnelDisconnected;

		private HorizonEventT<string> mTunnelNetworkInterrupted;

		private HorizonEventT<string> mTunnelSocketError;

		private HorizonEventT<string> mTunnelReconnectDisallowed;

		private HorizonEventT<string> mTunnelGeneralError;

		private HorizonEventT<IHorizonServer> mGetAuthStatusDone;

		/// <summary>
		/// Exposed through the PartnerAppLaunchRequest property, whose name differs from this
		/// field's name.
		/// </summary>
		private HorizonEventT<HorizonLaunchRequest> mPartnerLaunchRequest;

		/// <summary>
		/// Creates the native server for the address and registers OnEventCallback with it.
		/// </summary>
		public unsafe HorizonServer(string address)
		{
			// mServer must exist before registration, because the registration call needs its
			// pointer.
			mServer = new NativeServer(address);
			// The handle is created from this instance's OnEventCallback, so native events are
			// dispatched to this object's event fields.
			mEventCallback = new ServerCallbackHandle(OnEventCallback);
			// Registers the callback's function pointer for mServer with null client data. The
			// value returned by registration is kept as the handle's Token.
			mEventCallback.Token = new CallbackToken(Module1.AddEventCallback(mServer.op_MemberSelection(), mEventCallback.GetFunction(), null));
			// Keeps this instance reachable until registration has returned, so collection cannot
			// begin while mServer's pointer is still in use.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Ends the registration of OnEventCallback, so no handler of this server runs after it.
		/// </summary>
		private void DisposeNative()
		{
			// Reads the field and then clears it before disposing. A second call (for example
			// Dispose(true) followed by another path) then finds null and does not dispose the
			// same handle twice.
			ServerCallbackHandle eventCallback = mEventCallback;
			mEventCallback = null;
			if (eventCallback != null)
			{
				eventCallback.Dispose();
			}
		}

		/// <summary>
		/// The only managed cleanup is the callback handle. mServer is released separately, in the
		/// finally block of Dispose(bool).
		/// </summary>
		private void DisposeManaged()
		{
			DisposeNative();
		}

		public virtual unsafe bool IsAnonymousAuthenticated
		{
			// U1 marshals the bool as a single byte, the same as every bool return and parameter
			// in this class.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Reads the flag straight from the native server on each access; nothing is cached
				// on the managed side.
				bool result = NativeApi.IsAnonymousAuthenticated(mServer.op_MemberSelection());
				// This KeepAlive, repeated after every NativeApi call in the class, stops the
				// object from becoming unreachable while the native call is still using mServer's
				// pointer.
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe bool IsSamlAuthenticated
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = NativeApi.IsSAMLAuthenticated(mServer.op_MemberSelection());
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe bool IsLoggedIn
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = NativeApi.IsLoggedIn(mServer.op_MemberSelection());
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe bool HasPendingLaunch
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = NativeApi.HasPendingLaunches(mServer.op_MemberSelection());
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe bool IsLaunchingFailed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = NativeApi.IsLaunchingFailed(mServer.op_MemberSelection());
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe bool IsWs1Mode
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = NativeApi.IsWs1Mode(mServer.op_MemberSelection());
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe bool IsTitanMode
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = NativeApi.IsTitanMode(mServer.op_MemberSelection());
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe bool IsReauthAvailable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = NativeApi.IsReauthAvailable(mServer.op_MemberSelection());
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe string SignedInUser
		{
			get
			{
				// The native call returns a byte-string pointer. ManagedString wraps it and UTF8()
				// decodes it into a .NET string on each read.
				string result = new ManagedString(NativeApi.GetSignedInUser(mServer.op_MemberSelection())).UTF8();
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe string SignedInUserName
		{
			get
			{
				string result = new ManagedString(NativeApi.GetSignedInUserName(mServer.op_MemberSelection())).UTF8();
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual unsafe SecureString RefreshToken
		{
			get
			{
				// The ProtectedString built from the native token is explicitly converted, so
				// callers receive a SecureString rather than a plain string.
				SecureString result = (SecureString)new ProtectedString(NativeApi.GetRefreshToken(mServer.op_MemberSelection()));
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> Connecting
		{
			get
			{
				// GetEvent takes the field by reference, so whatever it returns is bound to
				// mConnecting. Subscribers and OnEventCallback both go through this getter and
				// therefore reach the same event object.
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mConnecting);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> Connected
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mConnected);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> Handoff
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mHandoff);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> ConnectionFailed
		{
			get
			{
				// A string-typed event. OnEventCallback raises it with the UTF-8 text decoded from
				// the native argument.
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mConnectionFailed);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonAuthentication> AuthenticationRequired
		{
			get
			{
				// Handlers receive an IHorizonAuthentication created fresh for each event from the
				// native AuthenticationInfo.
				HorizonEventT<IHorizonAuthentication> result = HorizonEventT<IHorizonAuthentication>.GetEvent(ref mAuthenticationRequired);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> Authenticating
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mAuthenticating);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> AuthenticationFailed
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mAuthenticationFailed);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> LoggedIn
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mLoggedIn);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> Loaded
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mLoaded);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> IconReady
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mIconReady);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> FileInstallInfoAllReady
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mFileInstallInfoAllReady);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonInstallationInfo> FileInstallDone
		{
			get
			{
				// The installation-info payload is created per event in OnEventCallback and is not
				// stored in this class.
				HorizonEventT<IHorizonInstallationInfo> result = HorizonEventT<IHorizonInstallationInfo>.GetEvent(ref mFileInstallDone);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> FileInstallAllDone
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mFileInstallAllDone);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> AllIconsReady
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mAllIconsReady);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> Locked
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mLocked);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> Unlocking
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mUnlocking);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> Unlocked
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mUnlocked);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonEntitlement> Launching
		{
			get
			{
				// The entitlement passed to handlers is created per event from the native
				// EntitlementBlock.
				HorizonEventT<IHorizonEntitlement> result = HorizonEventT<IHorizonEntitlement>.GetEvent(ref mLaunching);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> LaunchFailed
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mLaunchFailed);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> PrelaunchFailed
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mPrelaunchFailed);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> LaunchDone
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mLaunchDone);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> LoggingOut
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mLoggingOut);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> LogoutRequired
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mLogoutRequired);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> LoggedOut
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mLoggedOut);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonSession> SessionCreated
		{
			get
			{
				// SessionCreated and SessionEnded share the IHorizonSession payload type, but each
				// raise builds its own wrapper.
				HorizonEventT<IHorizonSession> result = HorizonEventT<IHorizonSession>.GetEvent(ref mSessionCreated);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> SessionConnected
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mSessionConnected);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonSessionTrueSSOUnlock> SessionTrueSSOUnlock
		{
			get
			{
				HorizonEventT<HorizonSessionTrueSSOUnlock> result = HorizonEventT<HorizonSessionTrueSSOUnlock>.GetEvent(ref mSessionTrueSSOUnlock);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonSession> SessionEnded
		{
			get
			{
				HorizonEventT<IHorizonSession> result = HorizonEventT<IHorizonSession>.GetEvent(ref mSessionEnded);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> IdleTimeoutWarning
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mIdleTimeoutWarning);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> IdleTimeout
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mIdleTimeout);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> BrokerSessionTimeout
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mBrokerSessionTimeout);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonBrokerSessionTimeoutWarning> BrokerSessionTimeoutWarning
		{
			get
			{
				HorizonEventT<HorizonBrokerSessionTimeoutWarning> result = HorizonEventT<HorizonBrokerSessionTimeoutWarning>.GetEvent(ref mBrokerSessionTimeoutWarning);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonShortcuts> ShortcutsInstalled
		{
			get
			{
				HorizonEventT<HorizonShortcuts> result = HorizonEventT<HorizonShortcuts>.GetEvent(ref mShortcutsInstalled);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> ShortcutsUninstalled
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mShortcutsUninstalled);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> SmartCardRemoved
		{
			get
			{
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mSmartCardRemoved);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonSwitchProtocolInfo> LaunchSwitchProtocol
		{
			get
			{
				HorizonEventT<HorizonSwitchProtocolInfo> result = HorizonEventT<HorizonSwitchProtocolInfo>.GetEvent(ref mLaunchSwitchProtocol);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonLaunchRetryInfo> LaunchRetry
		{
			get
			{
				HorizonEventT<HorizonLaunchRetryInfo> result = HorizonEventT<HorizonLaunchRetryInfo>.GetEvent(ref mLaunchRetry);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> BrokerErrorConfiguration
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mBrokerErrorConfiguration);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> BrokerErrorKillSession
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mBrokerErrorKillSession);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> BrokerErrorNotAuthenticated
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mBrokerErrorNotAuthenticated);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> BrokerErrorNotEntitled
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mBrokerErrorNotEntitled);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> ServerErrorNotInCompliance
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mServerErrorNotInCompliance);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> ErrorWarning
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mErrorWarning);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> ErrorGeneral
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mErrorGeneral);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonAppExtensions> AppAssociationRegistered
		{
			get
			{
				HorizonEventT<HorizonAppExtensions> result = HorizonEventT<HorizonAppExtensions>.GetEvent(ref mAppAssociationRegistered);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonAppExtensions> AppAssociationUnregistered
		{
			get
			{
				HorizonEventT<HorizonAppExtensions> result = HorizonEventT<HorizonAppExtensions>.GetEvent(ref mAppAssociationUnregistered);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonCertificateError> CertificateError
		{
			get
			{
				HorizonEventT<IHorizonCertificateError> result = HorizonEventT<IHorizonCertificateError>.GetEvent(ref mCertificateError);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> TunnelDisconnected
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mTunnelDisconnected);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> TunnelNetworkInterrupted
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mTunnelNetworkInterrupted);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> TunnelSocketError
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mTunnelSocketError);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> TunnelReconnectDisallowed
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mTunnelReconnectDisallowed);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<string> TunnelGeneralError
		{
			get
			{
				HorizonEventT<string> result = HorizonEventT<string>.GetEvent(ref mTunnelGeneralError);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<IHorizonServer> GetAuthStatusDone
		{
			get
			{
				// Unlike most IHorizonServer events, this one is raised with this instance as its
				// argument instead of null.
				HorizonEventT<IHorizonServer> result = HorizonEventT<IHorizonServer>.GetEvent(ref mGetAuthStatusDone);
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual HorizonEventT<HorizonLaunchRequest> PartnerAppLaunchRequest
		{
			get
			{
				// Backed by mPartnerLaunchRequest, despite the difference in names.
				HorizonEventT<HorizonLaunchRequest> result = HorizonEventT<HorizonLaunchRequest>.GetEvent(ref mPartnerLaunchRequest);
				GC.KeepAlive(this);
				return result;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Connect()
		{
			// Returns the native call's result directly, marshalled as a one-byte bool.
			bool result = NativeApi.Connect(mServer.op_MemberSelection());
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Disconnect([MarshalAs(UnmanagedType.U1)] bool fullyLogout)
		{
			// fullyLogout is passed through unchanged. The parameterless overload below always
			// passes false.
			bool result = NativeApi.Disconnect(mServer.op_MemberSelection(), fullyLogout);
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Disconnect()
		{
			// Behaves exactly like Disconnect(false).
			bool result = NativeApi.Disconnect(mServer.op_MemberSelection(), false);
			GC.KeepAlive(this);
			return result;
		}

		public virtual unsafe void CancelLaunchItemConnect()
		{
			// Passes the request to native code and reports no result. Any outcome can only be
			// observed through events or the query properties.
			NativeApi.CancelLaunchItemConnect(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		public virtual unsafe void RetryLaunch()
		{
			NativeApi.RetryLaunch(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		public virtual unsafe void DownloadAllIcons()
		{
			NativeApi.DownloadAllIcons(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		public virtual unsafe void LockSSO()
		{
			NativeApi.LockSSO(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool UnlockSSO()
		{
			// Unlike LockSSO, this returns the native result, so the caller can tell whether the
			// unlock call succeeded.
			bool result = NativeApi.UnlockSSO(mServer.op_MemberSelection());
			GC.KeepAlive(this);
			return result;
		}

		public virtual unsafe void CancelUnlockSSO()
		{
			NativeApi.CancelUnlockSSO(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		public virtual unsafe void RefreshLaunchItemList()
		{
			NativeApi.RefreshLaunchItemList(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		public virtual unsafe void RequestGetAuthStatus()
		{
			// The answer is not returned here. OnEventCallback raises GetAuthStatusDone with this
			// instance when the native library reports the HzEvent.GetAuthStatusDone code.
			NativeApi.RequestGetAuthStatus(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		public virtual unsafe HorizonCertificateState GetCertificateState()
		{
			// Reads the native certificate state as an HzCertificateState value.
			HzCertificateState result = NativeApi.GetCertificateState(mServer.op_MemberSelection());
			GC.KeepAlive(this);
			// The native enum value is cast straight to HorizonCertificateState, so both enums
			// must keep the same numeric value for every member.
			return (HorizonCertificateState)result;
		}

		public virtual unsafe void AuthenticationCanceled()
		{
			NativeApi.AuthenticationCanceled(mServer.op_MemberSelection());
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool ContinueAuthentication()
		{
			// Returns the native result as-is; no managed state is updated here.
			bool result = NativeApi.ContinueAuthentication(mServer.op_MemberSelection());
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool IsShortcutsConfigured()
		{
			// Queried from the native server on every call, like the properties above.
			bool result = NativeApi.IsShortcutsConfigured(mServer.op_MemberSelection());
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Runs for each event the native library reports for the registered server. The switch
		/// reads args differently per code: string events treat it as a byte string decoded by
		/// ManagedString.UTF8(), structured events cast it to the matching native struct and wrap
		/// it in a managed type, and events without a payload raise with null. A code with no case,
		/// or with a case that only breaks, raises nothing.
		/// </summary>
		private unsafe int OnEventCallback(ServerBlock* server, HzEvent @event, void* args, ulong argSize, void* clientData)
		{
			switch (@event)
			{
			case HzEvent.Connecting:
				// Each Raise goes through the property getter, so the dispatcher obtains the event
				// object the same way subscribers do.
				Connecting.Raise(null);
				break;
			case HzEvent.Connected:
				Connected.Raise(null);
				break;
			case HzEvent.Handoff:
				Handoff.Raise(null);
				break;
			case HzEvent.ConnectionFailed:
				// The message is read from args as UTF-8. Every string-typed case below follows
				// this same pattern.
				ConnectionFailed.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.AuthenticationRequired:
				// A new HorizonAuthentication wraps the AuthenticationInfo pointer for each
				// AuthenticationRequired event.
				AuthenticationRequired.Raise(new HorizonAuthentication((AuthenticationInfo*)args));
				break;
			case HzEvent.Authenticating:
				Authenticating.Raise(null);
				break;
			case HzEvent.AuthenticationFailed:
				AuthenticationFailed.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.LoggedIn:
				LoggedIn.Raise(null);
				break;
			case HzEvent.Loaded:
				Loaded.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.IconReady:
				IconReady.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.AllIconsReady:
				AllIconsReady.Raise(null);
				break;
			case HzEvent.Locked:
				Locked.Raise(null);
				break;
			case HzEvent.Unlocking:
				Unlocking.Raise(null);
				break;
			case HzEvent.Unlocked:
				Unlocked.Raise(null);
				break;
			case HzEvent.GetAuthStatusDone:
				// Raised with this instance as the argument, as is IdleTimeoutWarning. The other
				// IHorizonServer-typed events pass null.
				GetAuthStatusDone.Raise(this);
				break;
			case HzEvent.Launching:
				// args is read as an EntitlementBlock pointer for this event and wrapped as the entitlement
				// being launched.
				Launching.Raise(new HorizonEntitlement((EntitlementBlock*)args));
				break;
			case HzEvent.LaunchFailed:
				LaunchFailed.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.LaunchDone:
				LaunchDone.Raise(null);
				break;
			case HzEvent.PrelaunchFailed:
				PrelaunchFailed.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.IdleTimeoutWarning:
				// Passes this instance, whereas IdleTimeout just below raises with null.
				IdleTimeoutWarning.Raise(this);
				break;
			case HzEvent.IdleTimeout:
				IdleTimeout.Raise(null);
				break;
			// Cases that only break take no action for that event code. Like every other case,
			// they fall through to the return of 0.
			case HzEvent.Disconnected:
				break;
			case HzEvent.SessionCreated:
				// SessionCreated and SessionEnded both read args as a SessionBlock pointer.
				SessionCreated.Raise(new HorizonSession((SessionBlock*)args));
				break;
			case HzEvent.SessionDisconnected:
				break;
			case HzEvent.SessionReconnected:
				break;
			case HzEvent.SessionConnected:
				SessionConnected.Raise(null);
				break;
			case HzEvent.SessionShowMessageAfterConnect:
				break;
			case HzEvent.SessionLoggedOff:
				break;
			case HzEvent.SessionLogoffCancel:
				break;
			case HzEvent.SessionLogoffFail:
				break;
			case HzEvent.SessionConnectFail:
				break;
			case HzEvent.SessionLogoffForceByAgent:
				break;
			case HzEvent.SessionTrueSSOUnlock:
				// TrueSSO unlock data is read from an HzSessionTrueSSOUnlock struct at args.
				SessionTrueSSOUnlock.Raise(new HorizonSessionTrueSSOUnlock((HzSessionTrueSSOUnlock*)args));
				break;
			case HzEvent.SessionEnded:
				// A fresh HorizonSession wrapper is built here, so handlers get a different object
				// from the one raised at SessionCreated, even for the same native pointer.
				SessionEnded.Raise(new HorizonSession((SessionBlock*)args));
				break;
			case HzEvent.BrokerSessionTimeoutWarning:
				// The warning wraps an HzBrokerSessionTimeoutWarning struct; the timeout itself
				// (next case) is only a string.
				BrokerSessionTimeoutWarning.Raise(new HorizonBrokerSessionTimeoutWarning((HzBrokerSessionTimeoutWarning*)args));
				break;
			case HzEvent.BrokerSessionTimeout:
				BrokerSessionTimeout.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.ShortcutsInstalled:
				// Wraps the NativeShortcuts struct at args for the ShortcutsInstalled handlers.
				ShortcutsInstalled.Raise(new HorizonShortcuts((NativeShortcuts*)args));
				break;
			case HzEvent.ShortcutsUninstalled:
				ShortcutsUninstalled.Raise(null);
				break;
			case HzEvent.LoggingOut:
				LoggingOut.Raise(null);
				break;
			case HzEvent.LogoutRequired:
				LogoutRequired.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.LoggedOut:
				LoggedOut.Raise(null);
				break;
			case HzEvent.SessionReceivedContent:
				break;
			case HzEvent.SessionAuthorised:
				break;
			case HzEvent.SessionSharingState:
				break;
			case HzEvent.SessionFileTransferBegin:
				break;
			case HzEvent.SessionFileTransferEnd:
				break;
			case HzEvent.AppAssociationRegistered:
				// Both association events read args as NativeAppExtensions and wrap it in a new
				// HorizonAppExtensions.
				AppAssociationRegistered.Raise(new HorizonAppExtensions((NativeAppExtensions*)args));
				break;
			case HzEvent.AppAssociationUnregistered:
				AppAssociationUnregistered.Raise(new HorizonAppExtensions((NativeAppExtensions*)args));
				break;
			case HzEvent.SmartCardRemoved:
				SmartCardRemoved.Raise(null);
				break;
			case HzEvent.IdleTimedOut:
				break;
			case HzEvent.SkipClosingSessions:
				break;
			case HzEvent.LaunchSwitchProtocol:
				// Builds the protocol-switch info from an HzSwitchProtocolInfo struct at args.
				LaunchSwitchProtocol.Raise(new HorizonSwitchProtocolInfo((HzSwitchProtocolInfo*)args));
				break;
			case HzEvent.LaunchRetry:
				// Builds the retry info from an HzLaunchRetryInfo struct at args.
				LaunchRetry.Raise(new HorizonLaunchRetryInfo((HzLaunchRetryInfo*)args));
				break;
			case HzEvent.BrokerErrorConfiguration:
				// The broker and server error cases each decode a UTF-8 message from args and
				// raise it on their own event.
				BrokerErrorConfiguration.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.BrokerErrorKillSession:
				BrokerErrorKillSession.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.BrokerErrorNotAuthenticated:
				BrokerErrorNotAuthenticated.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.BrokerErrorNotEntitled:
				BrokerErrorNotEntitled.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.ServerErrorNotInCompliance:
				ServerErrorNotInCompliance.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.ErrorWarning:
				ErrorWarning.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.ErrorGeneral:
				ErrorGeneral.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.SessionMediaStreamConfig:
				break;
			case HzEvent.SessionMediaNegotiationEvent:
				break;
			case HzEvent.CertificateError:
				// The certificate error is wrapped from a CdkCertificateError struct.
				CertificateError.Raise(new HorizonCertificateError((CdkCertificateError*)args));
				break;
			case HzEvent.TunnelGeneralError:
				// The tunnel cases all pass a decoded UTF-8 string. TunnelAttemptClientTLS has no
				// handler and raises nothing.
				TunnelGeneralError.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.TunnelDisconnected:
				TunnelDisconnected.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.TunnelNetworkInterrupted:
				TunnelNetworkInterrupted.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.TunnelSocketError:
				TunnelSocketError.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.TunnelAttemptClientTLS:
				break;
			case HzEvent.TunnelReconnectDisallowed:
				TunnelReconnectDisallowed.Raise(new ManagedString((sbyte*)args).UTF8());
				break;
			case HzEvent.SessionBroken:
				break;
			case HzEvent.PartnerAppLaunchRequest:
				// Wraps an HzLaunchRequest struct and raises it on PartnerAppLaunchRequest.
				PartnerAppLaunchRequest.Raise(new HorizonLaunchRequest((HzLaunchRequest*)args));
				break;
			case HzEvent.SyncedAppStateChanged:
				break;
			case HzEvent.ScreencastStateChanged:
				break;
			case HzEvent.ScreencastAdvertise:
				break;
			case HzEvent.EmbeddedPageEvent:
				break;
			case HzEvent.RtanSessionStateChanged:
				break;
			case HzEvent.SynctakNotification:
				break;
			case HzEvent.SynctakEnableChanged:
				break;
			case HzEvent.SynctakPlatformStateChanged:
				break;
			case HzEvent.FileInstallInfoAllReady:
				FileInstallInfoAllReady.Raise(null);
				break;
			case HzEvent.FileInstallDone:
				// FileInstallDone reads args as an installation-info struct, while the two
				// neighbouring file-install events raise with null.
				FileInstallDone.Raise(new HorizonInstallationInfo((_CdkInstallationInfo*)args));
				break;
			case HzEvent.FileInstallAllDone:
				FileInstallAllDone.Raise(null);
				break;
			}
			// Returns 0 for every event, including codes that have no case.
			return 0;
		}

		/// <summary>
		/// When disposing is true, managed cleanup runs first, and mServer is released in the
		/// finally block so the native server is freed even if unregistering throws. This order
		/// ends the callback registration before the server it was added to goes away.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeManaged();
				}
				finally
				{
					mServer.Dispose();
				}
			}
			else
			{
				// On this path only the registration is ended and mServer is left alone, following
				// the usual Dispose pattern in which other managed objects may already have been
				// finalized.
				DisposeNative();
			}
		}

		public void Dispose()
		{
			// Does the full cleanup, including releasing mServer.
			Dispose(true);
			// After the full cleanup the runtime no longer needs to finalize this instance.
			GC.SuppressFinalize(this);
			// Keeps the instance reachable until Dispose has finished with it.
			GC.KeepAlive(this);
		}
	}
}
