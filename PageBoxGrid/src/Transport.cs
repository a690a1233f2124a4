/*
 * Names the transport a message came by in GridCallback notifications.
 */
using System;

namespace PageBoxGrid
{
	public enum Transport
	{
		UDP = 0, SMTP = 1, Memory = 2
	}
}
