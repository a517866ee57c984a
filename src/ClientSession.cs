/*
 * Holds one client's session state: identity, credentials, application, timing and culture values,
 * all serialized with the object. A separate table of named attributes lives only in memory, so
 * the constructor and the deserialization hook both create it empty. Close, IsValid, Validate and
 * KeepAlive each get a SessionManagement from SessionManagementFactory, pass this session or its
 * Identifier to it, and dispose it when the call ends. Attribute reads and writes all go through
 * one static lock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TrackIt.Core.Credential;
using TrackIt.Core.ClientSession;

namespace TrackIt.Core.SessionManagement.ClientSessionManagementImpl
{
    /// <summary>
    /// Marked serializable so its field values can be written out; the attribute table is excluded
    /// and comes back empty.
    /// </summary>
    [Serializable]
    public class ClientSession : IClientSession
    {
        /// <summary>
        /// Named values live only in memory and are not written when the session is serialized; a
        /// deserialized session starts with none.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, object> _sessionObjectCache;
        private ClientSessionIdentifier _clientSessionIdentifer;
        private SecurityCredentials _clientCredentials;
        private string _application;
        private DateTime _creationTime;
        private DateTime _lastAccessTime;
        private int _maximumInactiveInterval;
        private string _hostname;
        private string _principalName;
        private string _clientFullName;
        private string _clientLoginName;
        private string _clientPassword;
        private int _clientIdentifier;
        private string _clientEmailAddress;
        private SessionType _sessionType;
        private string _userCultureName;
        private string _defaultCultureName;

        /// <summary>
        /// Static, so one lock is shared by every ClientSession instance. Attribute calls on
        /// different sessions therefore wait on each other, not only calls on the same session.
        /// </summary>
        [NonSerialized]
        private static readonly object _sessionObjectLock = new object();

        public ClientSessionIdentifier Identifier
        {
            get { return _clientSessionIdentifer; }
            set { _clientSessionIdentifer = value; }
        }

        public SecurityCredentials ClientCredentials
        {
            get { return _clientCredentials; }
            set { _clientCredentials = value; }
        }

        public string Application
        {
            get { return _application; }
            set { _application = value; }
        }

        public DateTime CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        public DateTime LastAccessTime
        {
            get { return _lastAccessTime; }
            set { _lastAccessTime = value; }
        }

        public int MaximumInactiveInterval
        {
            get { return _maximumInactiveInterval; }
            set { _maximumInactiveInterval = value; }
        }

        public string Hostname
        {
            get { return _hostname; }
            set { _hostname = value; }
        }

        public string PrincipalName
        {
            get { return _principalName; }
            set { _principalName = value; }
        }

        public string ClientFullName
        {
            get { return _clientFullName; }
            set { _clientFullName = value; }
        }

        public string ClientLoginName
        {
            get { return _clientLoginName; }
            set { _clientLoginName = value; }
        }

        public string ClientPassword
        {
            get { return _clientPassword; }
            set { _clientPassword = value; }
        }

        public int ClientIdentifier
        {
            get { return _clientIdentifier; }
            set { _clientIdentifier = value; }
        }

        public string ClientEmailAddress
        {
            get { return _clientEmailAddress; }
            set { _clientEmailAddress = value; }
        }

        public SessionType SessionType
        {
            get { return _sessionType; }
            set { _sessionType = value; }
        }

        /// <summary>
        /// The setters of the two culture names are internal, so only code in the same assembly can
        /// change them, unlike the other properties.
        /// </summary>
        public string UserCultureName 
        {
            get { return _userCultureName; }
            internal set { _userCultureName = value; }
        }

        public string DefaultCultureName
        {
            get { return _defaultCultureName; }
            internal set { _defaultCultureName = value; }
        }

        // == CONSTRUCTOR(S) ==

        public ClientSession()
        {
            // Without this, every attribute method would hit a null table on a newly built
            // session.
            _sessionObjectCache = new Dictionary<string,object>();
        }

        /// <summary>
        /// The attribute table is not serialized, so a deserialized session would otherwise have a
        /// null table; this hook gives it a fresh empty one.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _sessionObjectCache = new Dictionary<string,object>();
        }

        // == METHOD(S) ==

        public void Close()
        {
            // The using block disposes the SessionManagement as soon as the call returns, so no
            // instance is kept between calls.
            using (SessionManagement session = SessionManagementFactory.GetInstance())
            {
                session.CloseSession(this);
            }
        }

        public bool IsValid()
        {
            using (SessionManagement session = SessionManagementFactory.GetInstance())
            {
                return session.IsValidSession(this.Identifier);
            }
        }

        public void Validate()
        {
            using (SessionManagement session = SessionManagementFactory.GetInstance())
            {
                // Unlike IsValid, which returns false, this throws InvalidClientSessionException
                // when the identifier is not valid, so callers can guard with one call.
                if (!session.IsValidSession(this.Identifier))
                    throw new InvalidClientSessionException();
            }
        }

        public void KeepAlive()
        {
            using (SessionManagement session = SessionManagementFactory.GetInstance())
            {
                // LastAccessTime is set from whatever time KeepSessionAlive returns, not from the
                // local clock.
                this.LastAccessTime = session.KeepSessionAlive(this);
            }
        }

        public void SetAttribute(string attributeName, Object attributeValue)
        {
            lock (_sessionObjectLock)
            {
                // The indexer adds or overwrites, so setting an existing name replaces its value
                // with no error. A null name throws ArgumentNullException.
                _sessionObjectCache[attributeName] = attributeValue;
            }
        }

        public Object GetAttribute(string attributeName)
        {
            lock (_sessionObjectLock)
            {
                // The dictionary indexer throws KeyNotFoundException for a name that was never set
                // or was removed. It does not return null in that case.
                return _sessionObjectCache[attributeName];
            }
        }

        public void RemoveAttribute(string attributeName)
        {
            lock (_sessionObjectLock)
            {
                // Removing a name that is not present does nothing and does not throw.
                _sessionObjectCache.Remove(attributeName);
            }
        }

        public string[] GetAttributesNames()
        {
            lock (_sessionObjectLock)
            {
                // Copies the keys into a new array while holding the lock, so later changes do not
                // affect the result. An empty table gives a zero-length array, and the order of
                // names is not defined.
                string[] attributesName = new string[_sessionObjectCache.Keys.Count];
                _sessionObjectCache.Keys.CopyTo(attributesName, 0);
                return attributesName;
            }
        }
    }
}
