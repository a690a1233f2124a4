<%@ WebService Language="C#" Class="ActiveNaming" %>
// Stand-in for the PageBox naming service that PolClient.ActiveNaming and PageBoxGrid.ActiveProxy call.
// Key ranges are kept in memory per (archive, name); GetCandidate points at this site's Deploy.asmx.
using System;
using System.Collections;
using System.Web.Services;
using System.Xml.Serialization;

public class Candidate {
	public string url;
	public string keyRange;
}

[WebService(Namespace="PageBox")]
public class ActiveNaming : WebService
{
	static Hashtable keyRanges=new Hashtable();

	[WebMethod]
	[return: XmlArrayItem("Candidate", IsNullable=true)]
	public Candidate[] GetCandidate(string repository_URL, string WebService_archive, string WebService_name) {
		string keyRange=GetKeyRange(WebService_archive, WebService_name);
		if(keyRange==null)
			return new Candidate[0];
		Candidate c=new Candidate();
		Uri u=Context.Request.Url;
		c.url=u.Host+(u.Port==80 ? "" : ":"+u.Port)+Context.Request.ApplicationPath.TrimEnd('/')+"/Deploy.asmx";
		c.keyRange=keyRange;
		return new Candidate[] { c };
	}

	[WebMethod]
	public void SetKeyRange(string WebService_archive, string WebService_name, string keyRange) {
		lock(keyRanges) {
			keyRanges[WebService_archive+"/"+WebService_name]=keyRange;
		}
	}

	[WebMethod]
	public string GetKeyRange(string WebService_archive, string WebService_name) {
		lock(keyRanges) {
			return (string) keyRanges[WebService_archive+"/"+WebService_name];
		}
	}

	[WebMethod]
	public bool RemoveKeyRange(string WebService_archive, string WebService_name) {
		lock(keyRanges) {
			string key=WebService_archive+"/"+WebService_name;
			if(!keyRanges.Contains(key))
				return false;
			keyRanges.Remove(key);
			return true;
		}
	}
}
