<%@ Page Language="C#" AutoEventWireup="true" Inherits="PolClient.WebForm1" %>
<%@ Register TagPrefix="Pol" TagName="Login" Src="PolLogin.ascx" %>
<%@ Register TagPrefix="Pol" TagName="ShoppingBasket" Src="PolShoppingBasket.ascx" %>
<%@ Register TagPrefix="Pol" TagName="Commit" Src="PolCommit.ascx" %>
<html>
<head><title>WebForm1</title></head>
<body>
<form id="Form1" method="post" runat="server">
	<Pol:Login id="PolLogin1" runat="server" />
	<Pol:ShoppingBasket id="ShoppingBasket1" runat="server" LoginID="PolLogin1" SourceID="PolCommit1"
		RepositoryURL="127.0.0.1/Deploy.asmx" WSArchive="Polaris.dll" WSName="ShoppingOrder"
		Location="Paris" Timeout="60" MinWidth="300" MaxWidth="500" />
	<Pol:Commit id="PolCommit1" runat="server" />
</form>
</body>
</html>
