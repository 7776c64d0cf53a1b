/*
 * Plain data holders for printing a purchase batch: the batch number and date, the purchase and
 * request documents with their staff IDs and detail lines, a matrix of materials with amounts per
 * inventory, and the inventories in the batch. Every list and nested object property starts as an
 * empty instance, so readers meet null there only if a caller assigns it. The string and DateTime
 * members have no initializer.
 */
using System;
using System.Collections.Generic;

namespace POSInventoryPOROModule {
    public class PODocumentFromSelectBatch_Data {
        public POBatch_Data POBatchData { get; set; } = new POBatch_Data();
        public Document_Data PODocumentData { get; set; } = new Document_Data();
        public Document_Data RequestDocumentData { get; set; } = new Document_Data();
        /// <summary>
        /// Each entry pairs one material with its total and its amounts per inventory.
        /// </summary>
        public List<MaterialInMatrix_Data> MaterialInMatrixList { get; set; } = new List<MaterialInMatrix_Data>();
        public List<Inventory_Data> InventoryListInBatch { get; set; } = new List<Inventory_Data>();
    }

    public class POBatch_Data {
        public string BatchNumber { get; set; }
        public DateTime BatchDate { get; set; }
    }

    public class Document_Data {
        public int InsertStaffID { get; set; }
        public int UpdateStaffID { get; set; }
        public int ApproveDocStaffID { get; set; }
        public int CancelStaffID { get; set; }
        public List<DocDetail_Data> DocDetailList { get; set; } = new List<DocDetail_Data>();
    }

    public class DocDetail_Data {
        public decimal Amount { get; set; }
        public decimal PricePerUnit { get; set; }
    }

    public class MaterialInMatrix_Data {
        public Material_Data MaterialData { get; set; } = new Material_Data();
        public decimal TotalDisplayAmount { get; set; }
        /// <summary>
        /// The tests fill this list with one entry per inventory of InventoryListInBatch, in the
        /// same order, and expect printing to fail when it is shorter.
        /// </summary>
        public List<MaterialInInventory_Data> MaterialInInventoryList { get; set; } = new List<MaterialInInventory_Data>();
    }

    public class Material_Data {
        public string MaterialCode { get; set; }
        public string MaterialName { get; set; }
        public string UnitLargeName { get; set; }
    }

    public class MaterialInInventory_Data {
        public decimal DisplayAmount { get; set; }
    }

    public class Inventory_Data {
        public string InventoryName { get; set; }
    }
}
