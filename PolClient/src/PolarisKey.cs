/*
 * Turns a SOAP-serialized key range string into a client key. The constructor deserializes it as a
 * PolCommon.PolarisKR through a binder that limits which types can be bound. It then copies the
 * user bounds and location, and rewrites a deployment URL into a web service address.
 */
using System;
using System.IO;
using System.Resources; 
using System.Reflection; 
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Remoting;
using System.Text;
using System.Web.Services;
using System.Web;
using System.Xml.Serialization;
using System.Security;
using System.Security.Principal; 
using System.Security.Cryptography;

namespace PolClient
{
	public class PolarisKey
	{
		public int userLow;
		public int userHigh;
		public string location;
		public string url;
		public PolarisKey()
		{ }

		public PolarisKey(string keyRange, string url, string wsArchive, 
                                            string wsName)
		{
			SoapFormatter f = new SoapFormatter();
			f.Binder = new KeyRangeBinder();
			ASCIIEncoding Encoder = new ASCIIEncoding();
			// The text is encoded as ASCII, so any non-ASCII character becomes '?' before the SOAP
			// parser sees it.
			MemoryStream m = new MemoryStream(Encoder.GetBytes(keyRange));
			// Throws if the root object is not a PolarisKR or the binder rejects a type.
			PolCommon.PolarisKR nsKR = (PolCommon.PolarisKR)f.Deserialize(m);
		  
			userLow = nsKR.userLow;
			userHigh = nsKR.userHigh;
			location = nsKR.location;
			this.url = computeUrl(url, wsArchive, wsName);
		}

		private string computeUrl(string pbUrl, string wsArchive, string wsName)
		{
			string[] sa = wsArchive.Split('.');
			if (!wsName.EndsWith(".asmx"))
				wsName += ".asmx";

			// Only the part of the archive name before the first dot is kept, so "Sales.dll" with
			// "Orders" gives "Sales/Orders.asmx".
			string ws = sa[0] + "/" + wsName;
		
			return "http://" + pbUrl.Replace("Deploy.asmx", ws);
		}

		private sealed class KeyRangeBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly allowed = typeof(PolCommon.PolarisKR).Assembly;
				if (assemblyName != null && typeName != null)
				{
					// Only the simple assembly name is compared, so version, culture and key token
					// are ignored.
					string name = new AssemblyName(assemblyName).Name;
					if (name == allowed.GetName().Name)
					{
						Type t = allowed.GetType(typeName);
						if (t != null)
							return t;
					}
					// Outside that assembly, only primitive types and string are allowed; anything
					// else ends in the exception below.
					Type basic = Type.GetType(typeName);
					if (basic != null && (basic.IsPrimitive || basic == typeof(string)))
						return basic;
				}
				throw new SerializationException("Type not allowed in key range: " + typeName);
			}
		}
	}


}
