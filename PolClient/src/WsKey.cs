/*
 * Value key for the SmartProxy cache: two WsKey objects are equal when their three strings are
 * equal. The hash is that of the three strings joined with ";", computed once and cached, with 0
 * meaning not yet computed.
 */
using System;
namespace PolClient {
    public class WsKey {
        private string repositoryURL;
        private string wsArchive;
        private string wsName;
        private int hashCode = 0;

        public WsKey(string repositoryURL,
                   string wsArchive,
                   string wsName) {
                this.repositoryURL = repositoryURL;
                this.wsArchive = wsArchive;
                this.wsName = wsName;
        }

        public WsKey() {}

        public override int GetHashCode() {
                if (hashCode==0) {
                        string s = repositoryURL + ";" + wsArchive + ";" + wsName;
                        hashCode = s.GetHashCode();
                }
                return hashCode;
        }

        public override bool Equals(Object wsk) {
                // Returns false for null or for any other type.
                if (!(wsk is WsKey)) return false;

                WsKey wsk2 = (WsKey)wsk;
                if (wsk2.repositoryURL.Equals(repositoryURL) && 
                        wsk2.wsArchive.Equals(wsArchive) &&
                        wsk2.wsName.Equals(wsName))
                        return true;
                return false;
        }
}
}
