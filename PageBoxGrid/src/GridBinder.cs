using System;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;

namespace PageBoxGrid
{
	/// <summary>
	/// The listeners read a message with this binder: it may hold only the types of PageBoxGrid, of the
	/// assemblies that use PageBoxGrid, and IPAddress. Any other type throws, so a received message
	/// cannot create arbitrary objects.
	/// </summary>
	public class GridBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName) {
			Assembly grid=typeof(GridBinder).Assembly;
			Assembly a=Assembly.Load(assemblyName);
			Type t=a.GetType(typeName);
			if(t!=null) {
				if(a==grid || t==typeof(IPAddress))
					return t;
				foreach(AssemblyName name in a.GetReferencedAssemblies())
					if(name.Name==grid.GetName().Name)
						return t;
			}
			throw new SerializationException("Type not allowed in a grid message: "+typeName);
		}
	}
}
