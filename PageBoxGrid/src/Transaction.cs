/*
 * Prepare, Commit and Rollback share one signature: each may replace the response through ref and
 * returns a bool.
 */
using System;
using System.Web;

namespace PageBoxGrid
{
	public interface Transaction
	{
		bool Prepare(String sourceID, Object req, ref Object resp, HttpRequest request);
        
		bool Commit(String sourceID, Object req, ref Object resp, HttpRequest request);
        
		bool Rollback(String sourceID, Object req, ref Object resp, HttpRequest request);
	}
}
