// Stand-in for the order server's registration: hands its key range to the naming service.
// Usage: Register.exe namingUrl archive name userLow userHigh location
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;

class Register
{
	static void Main(string[] args)
	{
		PolCommon.PolarisKR kr=new PolCommon.PolarisKR();
		kr.userLow=int.Parse(args[3]);
		kr.userHigh=int.Parse(args[4]);
		kr.location=args[5];
		MemoryStream m=new MemoryStream();
		new SoapFormatter().Serialize(m, kr);
		PolClient.ActiveNaming naming=new PolClient.ActiveNaming(args[0]);
		naming.SetKeyRange(args[1], args[2], Encoding.ASCII.GetString(m.ToArray()));
	}
}
