/*
 * Finds the address of a service instance to call for a given user number and location. The first
 * SmartProxy built for a repository, archive and name triple asks ActiveNaming for candidates.
 * Each candidate with a key range becomes a PolarisKey, and the list goes into a static table
 * shared by all requests, so later instances reuse it. GetUrl then filters that list and picks a
 * match at random.
 */
using System;
using System.Collections;
using System.Web;

namespace PolClient {
	public class SmartProxy {
	
		private static Hashtable wsHt = new Hashtable();


 		private ArrayList csl;

		private HttpRequest request;
		
 		public SmartProxy(string repositoryURL, string wsArchive, string wsName, HttpRequest request) {
 			this.request = request;
			WsKey wsk = new WsKey(repositoryURL, wsArchive, wsName);
			// The check and the fill share one lock, so concurrent first requests query
			// ActiveNaming once per key. If the query throws, nothing is stored and the next
			// construction tries again.
			lock(typeof(SmartProxy)) {
				if (!wsHt.Contains(wsk)) { 
					Candidate[] candidateList = GetCandidate(repositoryURL, wsArchive, wsName);
					ArrayList polList = new ArrayList();
					for (int i = 0; i < candidateList.Length; i++) {
					 	if (candidateList[i].keyRange == null) continue;
		
						PolarisKey pol = new PolarisKey(candidateList[i].keyRange, candidateList[i].url, wsArchive, wsName);
						polList.Add(pol);
					}
		  			wsHt.Add(wsk, polList);
		  		}
			}
 			csl = (ArrayList)wsHt[wsk];
 		}
 		
		//return url corresponding to object key
		public string GetUrl(int userNb, string location) {
			IEnumerator polIe = csl.GetEnumerator();
			ArrayList res = new ArrayList();
			while(polIe.MoveNext()) {
				PolarisKey pol = (PolarisKey)polIe.Current;
				if (!pol.location.Equals(location)) continue;
				// Both bounds are inclusive.
				if (pol.userLow<=userNb && pol.userHigh>=userNb) res.Add(pol.url);
			}

			if (res.Count == 0) return null;
			
			Random r = new Random((int)DateTime.Now.Ticks);
			return (string) res[r.Next(res.Count)];
		}	
		
		private Candidate[] GetCandidate(string repositoryURL, string wsArchive, string wsName) {
			string pathInfo = request.ServerVariables["SCRIPT_NAME"];
			string host = request.ServerVariables["LOCAL_ADDR"];
			string port = request.ServerVariables["SERVER_PORT"];
		
			// Drops the page name and then one directory, e.g. "/app/shop/page.aspx" gives
			// "/app/ActiveNaming.asmx".
			int pos = pathInfo.LastIndexOf("/");
			pathInfo = pathInfo.Substring(0, pos);
			pos = pathInfo.LastIndexOf("/");
			pathInfo = pathInfo.Substring(0, pos + 1) + "ActiveNaming.asmx";
						
			string url;
			if (port.Equals("80"))
				url = "http://" + host + pathInfo;
			else url = "http://" + host + ":" + port + pathInfo;
			
			ActiveNaming asar = new ActiveNaming(url);
			try {
				asar.Discover();
			    return asar.GetCandidate(repositoryURL, wsArchive, wsName);
			} catch (Exception e) {
				// no active naming available: the caller reports why
				throw new Exception("No active naming available at " + url + ": " + e.Message, e);
			}
		}
	} // end of SmartProxy
}
