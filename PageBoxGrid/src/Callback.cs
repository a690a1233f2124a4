/*
 * Notify gets a request and may replace the response through ref.
 */
using System;
using System.Web;

namespace PageBoxGrid
{
	public interface Callback
	{
		bool Notify(String sourceID, Object req, ref Object resp, HttpRequest request);
	}

}
