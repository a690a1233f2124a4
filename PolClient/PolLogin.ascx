<%@ Control Language="C#" AutoEventWireup="true" Inherits="PolClient.PolLogin" %>
<asp:Panel id="LoginPanel" runat="server">
	<asp:Label id="lblUser" runat="server">User</asp:Label>
	<asp:TextBox id="User" runat="server" />
	<asp:Label id="lblPassword" runat="server">Password</asp:Label>
	<asp:TextBox id="Password" runat="server" TextMode="Password" />
	<asp:Button id="ButLogin" runat="server" Text="Login" />
	<asp:Label id="labStatus" runat="server" />
</asp:Panel>
