/*
 * Maps OID strings to SnmpOid values for interface description, status and physical address, IP
 * address entries, system description, several LLDP local and remote columns, and one wireless
 * connection MAC entry. Every key here begins with a leading dot, unlike the dot-free strings in
 * the OID lists and in entries loaded by OidList.Load. A lookup in this table must use the dotted
 * form to find a match.
 */
using System.Collections.Generic;

namespace Dorroro.Scanner.Snmp.OidLists
{
    public class AllOidTable : IOidTable
    {
        public AllOidTable()
        {
            // A new dictionary is built for each instance. The collection initializer calls Add,
            // so a repeated key would throw ArgumentException when the object is constructed.
            OidTable = new Dictionary<string, SnmpOid>
                {
                    {".1.0.8802.1.1.2.1.3.7.1.3",           SnmpOid.LldpPortId                  }, 
                    {".1.0.8802.1.1.2.1.3.7.1.4",           SnmpOid.LldpPortDesc                }, 
                    {".1.3.6.1.2.1.2.2.1.2",                SnmpOid.IfDesc                      },
                    {".1.0.8802.1.1.2.1.4.1.1.4",           SnmpOid.LldpRemChassisIdSubtype     }, 
                    {".1.0.8802.1.1.2.1.4.1.1.5",           SnmpOid.LldpRemChassisId            }, 
                    {".1.0.8802.1.1.2.1.4.1.1.7",           SnmpOid.LldpRemPortId               }, 
                    {".1.0.8802.1.1.2.1.5.3791.1.3.1.1.6",  SnmpOid.LldpRemPortNos              }, 
                    {".1.0.8802.1.1.2.1.5.3791.1.2.1.1.6",  SnmpOid.LldpLocPortNos              }, 
                    {".1.0.8802.1.1.2.1.5.4623.1.2.1.1.4",  SnmpOid.LldpLocPortMauType          }, 
                    {".1.3.6.1.2.1.2.2.1.8",                SnmpOid.IfOperStatus                }, 
                    {".1.3.6.1.2.1.2.2.1.6",                SnmpOid.IfPhysAddress               }, 
                    {".1.0.8802.1.1.2.1.5.3791.1.2.1.1.1",  SnmpOid.LldpLpdVal                  },
                    {".1.3.6.1.2.1.1.1",                    SnmpOid.SysDescr                    },
                    {".1.3.6.1.2.1.4.20.1.2",               SnmpOid.IpAdEntIfIndex              },
                    {".1.3.6.1.2.1.4.20.1.3",               SnmpOid.IpAdEntNetMask              },
                    {".1.3.6.1.4.1.4329.20.1.1.1.1.27.1.4.3.1.1.4",               SnmpOid.SnMspsWlanCurrentConnectionMacAddress              },

                };
        }

        /// <summary>
        /// The private setter means only the constructor assigns the table, although callers can
        /// still change its contents.
        /// </summary>
        public Dictionary<string, SnmpOid> OidTable { get; private set; }
    }
}
