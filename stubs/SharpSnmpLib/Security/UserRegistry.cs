// Stand-in replacement of Lextm.SharpSnmpLib written for this project: the users a parser knows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib.Security
{
    /// <summary>
    /// The privacy and authentication pair of a user; the default pair does neither.
    /// </summary>
    public sealed class DefaultPrivacyProvider
    {
        private DefaultPrivacyProvider()
        {
        }

        public static DefaultPrivacyProvider DefaultPair { get; } = new DefaultPrivacyProvider();
    }

    /// <summary>
    /// A user (for v1/v2c its name is the community) with its privacy pair.
    /// </summary>
    public sealed class User
    {
        public User(OctetString name, DefaultPrivacyProvider privacy)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Privacy = privacy ?? throw new ArgumentNullException(nameof(privacy));
        }

        public OctetString Name { get; }

        public DefaultPrivacyProvider Privacy { get; }
    }

    /// <summary>
    /// The users that MessageFactory may meet; a later user of the same name replaces the earlier.
    /// </summary>
    public sealed class UserRegistry
    {
        private readonly List<User> users = new List<User>();

        public void Add(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            users.RemoveAll(u => u.Name.Equals(user.Name));
            users.Add(user);
        }
    }
}
