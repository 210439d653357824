// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Services): the account's ID and a store that answers unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Services
{
    public static class AccountInformation
    {
        /// <summary>
        /// 16 bytes fixed for this machine and user: the start of a SHA-256 of both names.
        /// </summary>
        public static byte[] UniqueID
        {
            get
            {
                string owner = System.Environment.MachineName + "\n" + System.Environment.UserName;
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(owner));
                byte[] id = new byte[16];
                Array.Copy(hash, id, id.Length);
                return id;
            }
        }
    }

    public class InAppPurchaseProduct
    {
        internal InAppPurchaseProduct(string label, string name, string price, bool consumable)
        {
            Label = label;
            Name = name;
            Price = price;
            IsConsumable = consumable;
        }

        public string Label { get; }

        public string Name { get; }

        public string Price { get; }

        public bool IsTicketValid { get; internal set; }

        public int ConsumableTicketCount { get; internal set; }

        internal bool IsConsumable { get; }
    }

    public class InAppPurchaseProductList : IEnumerable<InAppPurchaseProduct>
    {
        private readonly List<InAppPurchaseProduct> m_products;

        internal InAppPurchaseProductList(List<InAppPurchaseProduct> products)
        {
            m_products = products;
        }

        public IEnumerator<InAppPurchaseProduct> GetEnumerator()
        {
            return m_products.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A billing stand-in that answers unpaid. Its catalogue is products.txt beside the assembly
    /// (label, name, price, consumable: tab separated). Every call finishes at once. Product and
    /// ticket information finish OK, with every ticket invalid; Purchase finishes Canceled (nothing
    /// is paid); Consume without a valid ticket finishes with Error. Only GrantTicketForTests makes
    /// a ticket valid; tickets are shared by all dialogs and read by GetProductInfo and GetTicketInfo.
    /// </summary>
    public class InAppPurchaseDialog
    {
        private const string CatalogueFileName = "products.txt";

        private static readonly object s_lock = new object();
        private static List<InAppPurchaseProduct> s_catalogue;

        // Valid tickets: product label to consumable ticket count.
        private static readonly Dictionary<string, int> s_tickets = new Dictionary<string, int>();

        public CommonDialogState State { get; private set; }

        public CommonDialogResult Result { get; private set; }

        public InAppPurchaseProductList ProductList { get; private set; }

        public bool IsProductInfoComplete { get; private set; }

        public bool IsTicketInfoComplete { get; private set; }

        /// <summary>
        /// Lists the products with these labels, or every product when labels is null.
        /// </summary>
        public void GetProductInfo(string[] labels)
        {
            List<InAppPurchaseProduct> products = new List<InAppPurchaseProduct>();
            lock (s_lock)
            {
                foreach (InAppPurchaseProduct entry in Catalogue())
                {
                    if (labels == null || Array.IndexOf(labels, entry.Label) >= 0)
                    {
                        products.Add(new InAppPurchaseProduct(entry.Label, entry.Name, entry.Price, entry.IsConsumable));
                    }
                }
            }

            ProductList = new InAppPurchaseProductList(products);
            ReadTickets();
            IsProductInfoComplete = true;
            Finish(CommonDialogResult.OK);
        }

        public void GetTicketInfo()
        {
            lock (s_lock)
            {
                Catalogue();
            }

            ReadTickets();
            IsTicketInfoComplete = true;
            Finish(CommonDialogResult.OK);
        }

        /// <summary>
        /// Nothing is paid here: finishes Canceled for a listed product, Error for any other label.
        /// </summary>
        public void Purchase(string label)
        {
            lock (s_lock)
            {
                Finish(FindInCatalogue(label) != null ? CommonDialogResult.Canceled : CommonDialogResult.Error);
            }
        }

        /// <summary>
        /// Takes all the tickets of a consumable product that has a valid ticket (OK); anything
        /// else finishes with Error.
        /// </summary>
        public void Consume(string label)
        {
            CommonDialogResult result = CommonDialogResult.Error;
            lock (s_lock)
            {
                InAppPurchaseProduct entry = FindInCatalogue(label);
                if (entry != null && entry.IsConsumable && s_tickets.Remove(label))
                {
                    result = CommonDialogResult.OK;
                }
            }

            ReadTickets();
            Finish(result);
        }

        /// <summary>
        /// For tests only: gives the listed product a valid ticket, with consumableCount tickets
        /// for a consumable (0 for any other). Shared by every dialog; seen at their next
        /// GetProductInfo or GetTicketInfo.
        /// </summary>
        public static void GrantTicketForTests(string label, int consumableCount)
        {
            lock (s_lock)
            {
                InAppPurchaseProduct entry = FindInCatalogue(label);
                if (entry == null)
                {
                    throw new ArgumentException("No product with this label in the catalogue", nameof(label));
                }

                if (consumableCount < 0 || (!entry.IsConsumable && consumableCount != 0))
                {
                    throw new ArgumentOutOfRangeException(nameof(consumableCount), "Must be 0 or more, and 0 for a product that is not consumable");
                }

                s_tickets[label] = consumableCount;
            }
        }

        /// <summary>For tests only: withdraws every ticket GrantTicketForTests gave.</summary>
        public static void WithdrawTicketsForTests()
        {
            lock (s_lock)
            {
                s_tickets.Clear();
            }
        }

        private void Finish(CommonDialogResult result)
        {
            Result = result;
            State = CommonDialogState.Finished;
        }

        private void ReadTickets()
        {
            if (ProductList == null)
            {
                return;
            }

            lock (s_lock)
            {
                foreach (InAppPurchaseProduct product in ProductList)
                {
                    int count;
                    product.IsTicketValid = s_tickets.TryGetValue(product.Label, out count);
                    product.ConsumableTicketCount = product.IsTicketValid ? count : 0;
                }
            }
        }

        private static InAppPurchaseProduct FindInCatalogue(string label)
        {
            foreach (InAppPurchaseProduct entry in Catalogue())
            {
                if (entry.Label == label)
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// The catalogue, read on first use; the caller holds s_lock.
        /// </summary>
        private static List<InAppPurchaseProduct> Catalogue()
        {
            if (s_catalogue != null)
            {
                return s_catalogue;
            }

            string path = Path.Combine(AppContext.BaseDirectory, CatalogueFileName);
            List<InAppPurchaseProduct> catalogue = new List<InAppPurchaseProduct>();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                string[] fields = line.Split('\t');
                bool consumable;
                if (fields.Length != 4 || fields[0].Length == 0 || !bool.TryParse(fields[3], out consumable))
                {
                    throw new InvalidDataException(string.Format("{0} line {1}: expected label, name, price, consumable (true or false), tab separated", path, i + 1));
                }

                catalogue.Add(new InAppPurchaseProduct(fields[0], fields[1], fields[2], consumable));
            }

            s_catalogue = catalogue;
            return s_catalogue;
        }
    }
}
