<%@ Control Language="C#" AutoEventWireup="true" Inherits="PolClient.ShoppingBasket" %>
<asp:Panel id="ShoppingPanel" runat="server">
	<asp:Label id="title" runat="server">Shopping basket</asp:Label><br />
	<asp:Label id="article" runat="server">Article</asp:Label>
	<asp:DropDownList id="ddArticle" runat="server" AutoPostBack="true" />
	<asp:Label id="LabPrice" runat="server">Price</asp:Label>
	<asp:Label id="price" runat="server" />
	<asp:Label id="quantity" runat="server">Quantity</asp:Label>
	<asp:TextBox id="TxtQty" runat="server" />
	<asp:Button id="ButAdd" runat="server" Text="Add" /><br />
	<asp:Label id="labStatus" runat="server" />
	<asp:DataGrid id="dgShopping" runat="server" AutoGenerateColumns="false" DataKeyField="Article">
		<Columns>
			<asp:BoundColumn DataField="Article" HeaderText="Article" />
			<asp:BoundColumn DataField="Quantity" HeaderText="Quantity" />
			<asp:BoundColumn DataField="Price" HeaderText="Price" />
			<asp:ButtonColumn CommandName="Delete" Text="Delete" />
		</Columns>
	</asp:DataGrid>
	<asp:Label id="copyright" runat="server" />
</asp:Panel>
