/*
 * Runs the example's Main on quotation.xml with ACCOUNT=CUSTOMER links and checks the printed
 * sales order or error message, then calls the component directly with an empty collaboration.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AIS2.Adapter.Data;
using AIS2.Adapter.Integration;
using AIS2.CustomTransformations;
using AIS2.Example;
using Xunit;

namespace AIS2.Tests
{
	public class CustomTransformationTests
	{
		// Runs the example on its quotation file with the given links; gives what it printed.
		private static string Run(int exitCode, params string[] links)
		{
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			// Errors go to the same writer, so a failed run returns the message Main prints from
			// its catch.
			Console.SetError(output);
			Assert.Equal(exitCode, Program.Main(links.Prepend("quotation.xml").ToArray()));
			return output.ToString().Trim();
		}

		[Fact]
		public void QuotationBecomesSalesOrder()
		{
			XElement order = XElement.Parse(Run(0, "7=1001"));
			Assert.Equal("1001", order.Element("CustomerID").Value);
			Assert.Equal("Berlin", order.Element("S_City").Value);
			Assert.Equal(new[] { "19.90", "4.50" }, order.Descendants("SalesOrderLineItem").Select(item => item.Element("Price").Value));
			Assert.Null(order.Element("Subject"));
		}

		[Fact]
		public void AccountWithoutExactlyOneLinkIsRefused()
		{
			// Both no link and two links fail alike; the prefix is part of the message text, since
			// Main prints only e.Message.
			Assert.Equal("MappingException: Account not linked", Run(1));
			Assert.Equal("MappingException: Account not linked", Run(1, "7=1001", "7=1002"));
		}

		[Fact]
		public void MissingSourceApplicationIsNamed()
		{
			CustomTransformation component = new CustomTransformation(new CollaborationBase());
			AisDocument quotation = new AisDocument(XElement.Load("quotation.xml"));
			// Assert.Throws passes only for exactly Exception, not a subclass.
			Exception error = Assert.Throws<Exception>(() => component.Transform(new EntityBase(new AdapterBase("CRM")), quotation));
			Assert.Equal("Application CRM not found", error.Message);
		}
	}
}
