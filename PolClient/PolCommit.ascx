<%@ Control Language="C#" AutoEventWireup="true" Inherits="PolClient.PolCommit" %>
<asp:Panel id="CommitPanel" runat="server">
	<asp:Button id="ButCommit" runat="server" Text="Commit" />
	<asp:Button id="ButRollback" runat="server" Text="Rollback" />
	<asp:Label id="labStatus" runat="server" />
</asp:Panel>
