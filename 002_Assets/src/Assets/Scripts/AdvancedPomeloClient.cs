/*
 * Wraps the Pomelo client so that an exception thrown while connecting is caught, its text is
 * handed to a callback given at construction, and the outcome comes back as a bool.
 */
using System;
using System.Net.Sockets;
using Pomelo.DotNetClient;
using SimpleJson;


public class AdvancedPomeloClient : PomeloClient
{
	private System.Action<string> onUnableConnectAction;
	private System.Action<string> onLoseConnectAction;
	
	public AdvancedPomeloClient(string host, int port, System.Action<string> unableConnAct, System.Action<string> loseConnAct): base(host, port)
	{
		this.onUnableConnectAction = unableConnAct;
		this.onLoseConnectAction = loseConnAct;
	}
	
    // public method override
    public bool connect(JsonObject user, Action<JsonObject> handshakeCallback)
    {
        try{
		    base.connect(user, handshakeCallback);
		    return true;
        }
        catch(System.Exception ex)
        {
	    	// The callback gets the full exception text, stack trace included, while the caller
	    	// sees only false.
	    	onUnableConnectAction(ex.ToString());
            return false;
        }
    }
}
