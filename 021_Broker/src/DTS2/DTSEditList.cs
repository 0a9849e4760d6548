/*
 * Presents one customs-cost calculation method of a DTSout_CUType as a fixed grid for data
 * binding: rows are the numbered lines of that method's form, and columns are two label columns
 * plus one column per goods item that uses the method. The constructor picks the goods columns
 * once, from each item's MethodNumberCode and BaseMethodNumberCode, and stores them as the
 * PropertyDescriptorCollection that ITypedList.GetItemProperties hands out. Reads and writes
 * arrive as (rowIndex, columnIndex) pairs at GetPropertyValue and SetPropertyValue. Each switches
 * on the list type and forwards to a per-method routine that maps each row number to one field of
 * the goods item at that column position. Count fixes the rows per list type, and the list cannot
 * grow or shrink, so the row numbering in Count, the getters and the setters must stay in step.
 */
using BrokerDataClasses.DTS2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Broker.DTS2
{
    /// <summary>
    /// Each row object the list hands out is just its own index (see the indexer), so a row is
    /// identified only by the rowIndex that the accessors receive. The values stay in fData; every
    /// get or set call goes back to fData's nested objects rather than to a cached copy.
    /// </summary>
    public class DTSEditList : IList, ITypedList
    {
        /// <summary>
        /// The declaration being edited. The constructor rejects null, so every accessor can
        /// dereference it without a check. Goods values are read from and written to its
        /// DTSout_CUGoodsCustomsCost list by position.
        /// </summary>
        private readonly DTSout_CUType fData;
        /// <summary>
        /// Chooses which calculation method this instance shows. It decides the column filter in
        /// CreateColumnCollection, the row count in Count, and which get/set routine the
        /// dispatchers call. It is set once in the constructor and never changes.
        /// </summary>
        private readonly DTSEditListType fListType;

        /// <summary>
        /// Built once by the constructor and returned unchanged by GetItemProperties. It is not
        /// rebuilt, so goods added to fData, or method codes changed after construction, do not add
        /// or remove columns; a new DTSEditList picks up such changes.
        /// </summary>
        private PropertyDescriptorCollection fColumnCollection;

        /// <summary>
        /// The listType is not validated here. A value outside the four handled cases still
        /// constructs, with only the two label columns, but Count, GetPropertyValue and
        /// SetPropertyValue then throw.
        /// </summary>
        public DTSEditList(DTSout_CUType data, DTSEditListType listType)
        {
            // Null is rejected before anything else because CreateColumnCollection, called at the
            // end of the constructor, immediately reads fData's goods list.
            if (data is null)
            {
                throw new ArgumentNullException("data", "data is null");
            }

            fData = data;
            fListType = listType;
            // Must run after both fields are assigned, since the column filter depends on
            // fListType and the candidate goods come from fData.
            CreateColumnCollection();
        }

        /// <summary>
        /// Read-only view of fListType; the value is fixed at construction.
        /// </summary>
        public DTSEditListType ListType
        {
            get
            {
                { return fListType; }
            }
        }

        /// <summary>
        /// Builds the grid's column set: the two label columns first, then one column per goods
        /// item whose codes select the current method. The integer passed to each
        /// DTSPropertyDescriptor is the same number the get/set routines test as columnIndex: 1000
        /// and 1001 for the label columns, and the item's position in DTSout_CUGoodsCustomsCost for
        /// goods columns.
        /// </summary>
        private void CreateColumnCollection()
        {
            var lcolumns = new List<DTSPropertyDescriptor>();
            // The numbers 1000 and 1001 sit far above normal goods positions, so the get/set
            // routines can separate label columns with columnIndex >= 1000. This relies on the
            // goods list holding fewer than 1000 items, since position 1000 would be read as the
            // Group column.
            lcolumns.Add(new DTSPropertyDescriptor(this, 1000, "Group", flsystem: true));
            lcolumns.Add(new DTSPropertyDescriptor(this, 1001, "Description", flsystem: true));

            // There is no default branch, so an unrecognised list type leaves just the two label
            // columns.
            switch (fListType)
            {
                case DTSEditListType.DTS236:
                    {
                        // Walks every goods item once, in list order. With an empty goods list no
                        // goods columns are added, and the grid has only the two label columns
                        // while keeping its full row count.
                        for (int i = 0, loopTo = fData.DTSout_CUGoodsCustomsCost.Count - 1; i <= loopTo; i++)
                        {
                            // Because && binds tighter than ||, an item is skipped unless
                            // MethodNumberCode is "2" or "3", or it is "6" with
                            // BaseMethodNumberCode "2" or "3". For example, codes ("6","3") pass,
                            // while ("6","4") and ("4", anything) are skipped. A null
                            // MethodNumberCode equals none of the literals, so that item is
                            // skipped.
                            if (fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode != "2" && fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode != "3" && (fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode != "6" || fData.DTSout_CUGoodsCustomsCost[i].BaseMethodNumberCode != "2" && fData.DTSout_CUGoodsCustomsCost[i].BaseMethodNumberCode != "3"))
                            {
                                continue;
                            }

                            // The column keeps the item's list position i both as its index and in
                            // its name, so goods columns can have gaps. If only items 0 and 2
                            // qualify, the columns are goods0 and goods2, and writes go to
                            // positions 0 and 2, never 1.
                            lcolumns.Add(new DTSPropertyDescriptor(this, i, string.Format("goods{0}", i), flsystem: false));
                        }
                        break;
                    }

                case DTSEditListType.DTS46:
                    {
                        for (int i = 0, loopTo1 = fData.DTSout_CUGoodsCustomsCost.Count - 1; i <= loopTo1; i++)
                        {
                            // DTS46 keeps code "4", or code "6" with base code "4". For example,
                            // ("6","4") is kept and ("6","5") is not.
                            if (fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode != "4" && (fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode != "6" || fData.DTSout_CUGoodsCustomsCost[i].BaseMethodNumberCode != "4"))
                            {
                                continue;
                            }

                            lcolumns.Add(new DTSPropertyDescriptor(this, i, string.Format("goods{0}", i), flsystem: false));
                        }

                        break;
                    }

                case DTSEditListType.DTS56:
                    {
                        for (int i = 0, loopTo2 = fData.DTSout_CUGoodsCustomsCost.Count - 1; i <= loopTo2; i++)
                        {
                            // DTS56 keeps code "5", or code "6" with base code "5".
                            if (fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode != "5" && (fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode != "6" || fData.DTSout_CUGoodsCustomsCost[i].BaseMethodNumberCode != "5"))
                            {
                                continue;
                            }

                            lcolumns.Add(new DTSPropertyDescriptor(this, i, string.Format("goods{0}", i), flsystem: false));
                        }

                        break;
                    }

                case DTSEditListType.DTS6_1:
                    {
                        for (int i = 0, loopTo3 = fData.DTSout_CUGoodsCustomsCost.Count - 1; i <= loopTo3; i++)
                        {
                            // This uses a positive test instead of the skip-with-continue form
                            // above, but the rule has the same shape: code "1", or code "6" with
                            // base code "1". The four filters select disjoint code sets, so an
                            // item appears in at most one list type. Items with other codes, such
                            // as "6" with base "6", appear in none.
                            if (fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode == "1" || fData.DTSout_CUGoodsCustomsCost[i].MethodNumberCode == "6" && fData.DTSout_CUGoodsCustomsCost[i].BaseMethodNumberCode == "1")
                            {
                                lcolumns.Add(new DTSPropertyDescriptor(this, i, string.Format("goods{0}", i), flsystem: false));
                            }
                        }

                        break;
                    }
            }

            // The collection holds the columns in the order added: Group, Description, then goods
            // by ascending list position.
            fColumnCollection = new PropertyDescriptorCollection(lcolumns.ToArray());
        }

        /// <summary>
        /// Routes an edit to the setter for fListType. Each setter uses the same row numbering as
        /// its getter, so a value written at (row, column) is read back from that same cell, except
        /// on rows the setter does not handle.
        /// </summary>
        public void SetPropertyValue(int rowIndex, int columnIndex, object value)
        {
            switch (fListType)
            {
                case DTSEditListType.DTS236:
                    {
                        SetPropertyValue236(rowIndex, columnIndex, value);
                        break;
                    }

                case DTSEditListType.DTS46:
                    {
                        SetPropertyValue46(rowIndex, columnIndex, value);
                        break;
                    }

                case DTSEditListType.DTS56:
                    {
                        SetPropertyValue56(rowIndex, columnIndex, value);
                        break;
                    }

                case DTSEditListType.DTS6_1:
                    {
                        SetPropertyValue6_1(rowIndex, columnIndex, value);
                        break;
                    }

                // Reached only for a list type outside the four cases. Count and GetPropertyValue
                // throw the same way for such a type.
                default:
                    {
                        throw new Exception("DTSEditList.SetPropertyValue: неопределен метод ДТС");
                    }
            }
        }

        /// <summary>
        /// Writes one cell of the DTS236 layout into the goods item at position columnIndex.
        /// Monetary rows unbox value straight to decimal, so value must be a boxed decimal: a boxed
        /// int or double throws InvalidCastException, and null throws NullReferenceException. Rows
        /// 16, 17 and 20 have no branch here, so writes to them are dropped, although the getter
        /// shows values there.
        /// </summary>
        public void SetPropertyValue236(int rowIndex, int columnIndex, object value)
        {
            // Label columns hold fixed text, so writes to them are ignored. Any other columnIndex
            // is used directly as a list position, so it must name an existing goods item.
            if (columnIndex >= 1000)
            {
                return;
            }

            // The if chain is not else-linked, but the row tests are mutually exclusive, so each
            // call writes at most one field. A rowIndex outside the handled values writes nothing
            // and raises no error.
            if (rowIndex == 0)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2Basis.IdenticalDealNationalAmount = (decimal)value;
            }

            if (rowIndex == 1)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusQuantityCorrect = (decimal)value;
            }

            if (rowIndex == 2)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusCommerceCorrect = (decimal)value;
            }

            if (rowIndex == 3)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusBorderTransportCharges = (decimal)value;
            }

            if (rowIndex == 4)
            {
                // Row 4 is the place name of the minus-side transport adjustment and is stored as
                // text through Convert.ToString. For example, a boxed int 12 becomes "12" and null
                // becomes an empty string. The matching plus-side place is row 11.
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusBorderPlace = Convert.ToString(value);
            }

            if (rowIndex == 5)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusLoadCharges = (decimal)value;
            }

            if (rowIndex == 6)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusInsuranceCharges = (decimal)value;
            }

            if (rowIndex == 7)
            {
                // The subtotal and total rows (7, 14, 15) are stored exactly as entered. This
                // class does not derive them from the adjustment rows above.
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusTotalSum = (decimal)value;
            }

            if (rowIndex == 8)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusQuantityCorrect = (decimal)value;
            }

            if (rowIndex == 9)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusCommerceCorrect = (decimal)value;
            }

            if (rowIndex == 10)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusBorderTransportCharges = (decimal)value;
            }

            if (rowIndex == 11)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusBorderPlace = Convert.ToString(value);
            }

            if (rowIndex == 12)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusLoadCharges = (decimal)value;
            }

            if (rowIndex == 13)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusInsuranceCharges = (decimal)value;
            }

            if (rowIndex == 14)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusTotalSum = (decimal)value;
            }

            if (rowIndex == 15)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.TotalDealCorrect = (decimal)value;
            }

            // Rows 18 and 19 write the goods item's own declared-cost fields rather than the
            // method's nested calculation. These same two fields are written by rows 7/8 in DTS46,
            // 13/14 in DTS56 and 21/22 in DTS6_1.
            if (rowIndex == 18)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost = (decimal)value;
            }

            if (rowIndex == 19)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost = (decimal)value;
            }
        }

        /// <summary>
        /// DTS46 setter, with the same decimal-unboxing requirement as the DTS236 setter. Row 0
        /// (Method46Basis), row 6 (goods quantity) and row 9 can be read but have no write branch,
        /// so edits there are dropped.
        /// </summary>
        public void SetPropertyValue46(int rowIndex, int columnIndex, object value)
        {
            if (columnIndex >= 1000)
            {
                return;
            }

            // Rows 1 to 4 are the individual deductions, and row 5 is their total. This method
            // stores the total as entered and does not compute it from rows 1 to 4.
            if (rowIndex == 1)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.AgentCharge = (decimal)value;
            }

            if (rowIndex == 2)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.UnionTransportCharge = (decimal)value;
            }

            if (rowIndex == 3)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.UnionTaxPayment = (decimal)value;
            }

            if (rowIndex == 4)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.ProcessingAddedCost = (decimal)value;
            }

            if (rowIndex == 5)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.TotalDeductionAmount = (decimal)value;
            }

            if (rowIndex == 7)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost = (decimal)value;
            }

            if (rowIndex == 8)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost = (decimal)value;
            }
        }

        /// <summary>
        /// DTS56 setter. Rows 0 to 14 each map to one field, and only row 15 has no write branch.
        /// Row 10 is the place name and goes through Convert.ToString; every other row unboxes to
        /// decimal.
        /// </summary>
        public void SetPropertyValue56(int rowIndex, int columnIndex, object value)
        {
            if (columnIndex >= 1000)
            {
                return;
            }

            if (rowIndex == 0)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.ProductionStoreExpense = (decimal)value;
            }

            if (rowIndex == 1)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.PackageExpenses = (decimal)value;
            }

            if (rowIndex == 2)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.DesignPaymentProduction = (decimal)value;
            }

            if (rowIndex == 3)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.GoodsCost = (decimal)value;
            }

            if (rowIndex == 4)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.StoreCost = (decimal)value;
            }

            if (rowIndex == 5)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.ProductionToolkitCost = (decimal)value;
            }

            if (rowIndex == 6)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.ConsumablesCost = (decimal)value;
            }

            if (rowIndex == 7)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.DesignPayment = (decimal)value;
            }

            if (rowIndex == 8)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.CommerceExpense = (decimal)value;
            }

            if (rowIndex == 9)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.BorderTransportCharges = (decimal)value;
            }

            if (rowIndex == 10)
            {
                // Convert.ToString accepts any boxed value here, so a boxed int 5 becomes "5" and
                // null becomes an empty string.
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.BorderPlace = Convert.ToString(value);
            }

            if (rowIndex == 11)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.LoadCharges = (decimal)value;
            }

            if (rowIndex == 12)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.InsuranceCharges = (decimal)value;
            }

            // Rows 13 and 14 target the declared-cost fields shared by all four layouts. The
            // getter gives a description label only to row 13.
            if (rowIndex == 13)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost = (decimal)value;
            }

            if (rowIndex == 14)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost = (decimal)value;
            }
        }

        /// <summary>
        /// DTS6_1 setter, the widest layout. Rows 0-3 are the calculation basis, 4-16 the
        /// additional sums, 17-20 the deductions, and 21-22 the declared cost. Row 13 is the place
        /// name; all other rows need a boxed decimal. Row 23 has no write branch.
        /// </summary>
        public void SetPropertyValue6_1(int rowIndex, int columnIndex, object value)
        {
            if (columnIndex >= 1000)
            {
                return;
            }

            // Rows 0 to 2 can be written and read, but GetPropertyValue6_1 gives them no
            // description text, so the description column reads null beside them.
            if (rowIndex == 0)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.DealCurrencyAmount = (decimal)value;
            }

            if (rowIndex == 1)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.DealNationalAmount = (decimal)value;
            }

            if (rowIndex == 2)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.IndirectNationalPayment = (decimal)value;
            }

            if (rowIndex == 3)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.BasisNationalAmount = (decimal)value;
            }

            if (rowIndex == 4)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus = (decimal)value;
            }

            if (rowIndex == 5)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.PackageExpenses = (decimal)value;
            }

            if (rowIndex == 6)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.StoreCost = (decimal)value;
            }

            if (rowIndex == 7)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.ProductionToolkitCost = (decimal)value;
            }

            if (rowIndex == 8)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.WorkingStockCost = (decimal)value;
            }

            if (rowIndex == 9)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.DesignPayment = (decimal)value;
            }

            if (rowIndex == 10)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.IntellectualPropertyPayment = (decimal)value;
            }

            if (rowIndex == 11)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.SellerIncome = (decimal)value;
            }

            if (rowIndex == 12)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.BorderTransportCharges = (decimal)value;
            }

            if (rowIndex == 13)
            {
                // The place name is stored as text through Convert.ToString, so null becomes an
                // empty string instead of throwing.
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.BorderPlace = Convert.ToString(value);
            }

            if (rowIndex == 14)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.LoadCharges = (decimal)value;
            }

            if (rowIndex == 15)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.InsuranceCharges = (decimal)value;
            }

            if (rowIndex == 16)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.TotalAdditionalSum = (decimal)value;
            }

            if (rowIndex == 17)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.BuildingAmount = (decimal)value;
            }

            if (rowIndex == 18)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.UnionTransportCharge = (decimal)value;
            }

            if (rowIndex == 19)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.UnionTaxPayment = (decimal)value;
            }

            if (rowIndex == 20)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.TotalDeductionAmount = (decimal)value;
            }

            if (rowIndex == 21)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost = (decimal)value;
            }

            if (rowIndex == 22)
            {
                fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost = (decimal)value;
            }
        }

        /// <summary>
        /// Read counterpart of SetPropertyValue, dispatching on fListType. Each per-method getter
        /// answers label cells (columns 1000 and 1001) with fixed strings, and goods columns with
        /// the current field value boxed as object. Any other column of 1000 or more, and any
        /// unmapped row, reads as null.
        /// </summary>
        public object GetPropertyValue(int rowIndex, int columnIndex)
        {
            switch (fListType)
            {
                case DTSEditListType.DTS236:
                    {
                        return GetPropertyValue236(rowIndex, columnIndex);
                    }

                case DTSEditListType.DTS46:
                    {
                        return GetPropertyValue46(rowIndex, columnIndex);
                    }

                case DTSEditListType.DTS56:
                    {
                        return GetPropertyValue56(rowIndex, columnIndex);
                    }

                case DTSEditListType.DTS6_1:
                    {
                        return GetPropertyValue6_1(rowIndex, columnIndex);
                    }

                // An unrecognised list type fails here exactly as in SetPropertyValue and Count.
                default:
                    {
                        throw new Exception("DTSEditList.GetPropertyValue: неопределен метод ДТС");
                    }
            }
        }

        /// <summary>
        /// DTS236 getter over rows 0-20, matching Count's 21. The Group column labels only rows
        /// 0-2, so its lower cells read null. The Description column labels rows 0-18 and 20,
        /// leaving row 19, the second declared-cost field, without text.
        /// </summary>
        public object GetPropertyValue236(int rowIndex, int columnIndex)
        {
            // When column 1000 is asked for a row with no label, control passes the 1001 test and
            // reaches the >= 1000 guard, which returns null.
            if (columnIndex == 1000)
            {
                if (rowIndex == 0)
                {
                    return "А. Основа для\r\nрасчета";
                }
                else if (rowIndex == 1)
                {
                    return "Б. Корректировки";
                }
                else if (rowIndex == 2)
                {
                    return "стоимости\r\nсделки (±)*";
                }
            }

            // Description texts are the numbered lines of the form. They contain \r\n breaks, so a
            // single label spans several lines of text.
            if (columnIndex == 1001)
            {
                if (rowIndex == 0)
                {
                    return "11 Стоимость сделки с идентичными/однородными\r\nтоварами в национальной валюте";
                }
                else if (rowIndex == 1)
                {
                    return "12 (а) корректировка на количество (-)";
                }
                else if (rowIndex == 2)
                {
                    return "(б) корректировка на коммерческий уровень (-)";
                }
                else if (rowIndex == 3)
                {
                    return "(в) корректировка на разницу в расходах по перевозке\r\n(транспортировке) товаров (-)";
                }
                else if (rowIndex == 4)
                {
                    return "(в) наименование (название) места";
                }
                else if (rowIndex == 5)
                {
                    return "(г) корректировка на разницу в расходах по погрузке,\r\nразгрузке/перегрузке товаров и операциям, связанным с\r\nперевозкой (транспортировкой) товаров (-)";
                }
                else if (rowIndex == 6)
                {
                    return "(д) корректировка на разницу в расходах на страхование\r\nв связи с операциями, указанными в графах 12в и 12г (-)";
                }
                else if (rowIndex == 7)
                {
                    return "13 Итого графа 12 в национальной валюте";
                }
                else if (rowIndex == 8)
                {
                    return "14 (а) корректировка на количество (+)";
                }
                else if (rowIndex == 9)
                {
                    return "(б) корректировка на коммерческий уровень (+)";
                }
                else if (rowIndex == 10)
                {
                    return "(в) корректировка на разницу в расходах по перевозке\r\n(транспортировке) товаров (+)";
                }
                else if (rowIndex == 11)
                {
                    return "(в) наименование (название) места";
                }
                else if (rowIndex == 12)
                {
                    return "(г) корректировка на разницу в расходах по погрузке,\r\nразгрузке/перегрузке товаров и операциям, связанным с\r\nперевозкой (транспортировкой) товаров (+)";
                }
                else if (rowIndex == 13)
                {
                    return "(д) корректировка на разницу в расходах на страхование\r\nв связи с операциями, указанными в графах 14в и 14г (+)";
                }
                else if (rowIndex == 14)
                {
                    return "15 Итого графа 14 в национальной валюте";
                }
                else if (rowIndex == 15)
                {
                    return "16 Стоимость сделки с учетом корректировок (11 - 13 + 15)\r\nв национальной валюте";
                }
                else if (rowIndex == 16)
                {
                    return "17 Количество\r\n(а) идентичных/однородных товаров";
                }
                else if (rowIndex == 17)
                {
                    return "(б) оцениваемых товаров";
                }
                else if (rowIndex == 18)
                {
                    return "18 Таможенная стоимость оцениваемых товаров\r\n(16*17б /17а) или (16)\r\n(а) в национальной валюте";
                }
                else if (rowIndex == 20)
                {
                    return "Таможенная стоимость указанная в ДТ";
                }
            }

            // This guard catches label-column cells with no text and any other columnIndex of 1000
            // or more. Only goods positions reach the list indexer after it.
            if (columnIndex >= 1000)
            {
                return null;
            }

            // Rows 0-15, 18 and 19 mirror the setter one for one. Rows 16 and 17 read the
            // identical-goods and declared-goods quantities, and row 20 reads DT_G45; the setter
            // writes none of these three.
            if (rowIndex == 0)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2Basis.IdenticalDealNationalAmount;
            }
            else if (rowIndex == 1)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusQuantityCorrect;
            }
            else if (rowIndex == 2)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusCommerceCorrect;
            }
            else if (rowIndex == 3)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusBorderTransportCharges;
            }
            else if (rowIndex == 4)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusBorderPlace;
            }
            else if (rowIndex == 5)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusLoadCharges;
            }
            else if (rowIndex == 6)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusInsuranceCharges;
            }
            else if (rowIndex == 7)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.MinusTotalSum;
            }
            else if (rowIndex == 8)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusQuantityCorrect;
            }
            else if (rowIndex == 9)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusCommerceCorrect;
            }
            else if (rowIndex == 10)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusBorderTransportCharges;
            }
            else if (rowIndex == 11)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusBorderPlace;
            }
            else if (rowIndex == 12)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusLoadCharges;
            }
            else if (rowIndex == 13)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusInsuranceCharges;
            }
            else if (rowIndex == 14)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.PlusTotalSum;
            }
            else if (rowIndex == 15)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.Method2DealCorrect.TotalDealCorrect;
            }
            else if (rowIndex == 16)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.IdenticalGoodsQuantity;
            }
            else if (rowIndex == 17)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod236.DeclaratedGoodsQuantity;
            }
            else if (rowIndex == 18)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost;
            }
            else if (rowIndex == 19)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost;
            }
            else if (rowIndex == 20)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DT_G45;
            }

            // Rows below 0 or above 20 fall through every branch and read as null rather than
            // throwing.
            return null;
        }

        /// <summary>
        /// DTS46 getter over rows 0-9, matching Count's 10. The Group column labels only rows 0 and
        /// 1. Description labels cover rows 0-7 and 9, leaving row 8, the second declared-cost
        /// field, blank.
        /// </summary>
        public object GetPropertyValue46(int rowIndex, int columnIndex)
        {
            if (columnIndex == 1000)
            {
                if (rowIndex == 0)
                {
                    return "А. Основа для\r\nрасчета";
                }
                else if (rowIndex == 1)
                {
                    return "Б. Вычеты сумм,\r\nкоторые вошли в\r\nраздел А";
                }
            }

            if (columnIndex == 1001)
            {
                if (rowIndex == 0)
                {
                    return "11 Цена единицы оцениваемых, идентичных или однородных\r\nтоваров (в национальной валюте), по которой их\r\nнаибольшее совокупное количество продается лицам,\r\nне являющимся взаимосвязанными лицами с лицами,\r\nосуществляющими продажу на таможенной\r\nтерритории Таможенного союза";
                }
                else if (rowIndex == 1)
                {
                    return "12 Вознаграждения  посреднику (агенту) либо надбавки к цене,\r\nобычно производимой для получения прибыли и покрытия\r\nкоммерческих и управленческих расходов";
                }
                else if (rowIndex == 2)
                {
                    return "13 Расходы на перевозку (транспортировку), страхование и иные\r\nсвязанные с такими операциями расходы, осуществленные\r\nна таможенной территории Таможенного союза";
                }
                else if (rowIndex == 3)
                {
                    return "14 Таможенные пошлины, налоги, сборы, подлежащие\r\nуплате в связи с ввозом товаров на таможенную\r\nтерриторию Таможенного союза или с их продажей на\r\nтерритории государства-члена Таможенного союза, включая\r\nналоги и сборы субъектов государства-члена Таможенного\r\nсоюза и местные налоги и сборы";
                }
                else if (rowIndex == 4)
                {
                    return "15 Стоимость, добавленная в результате переработки\r\n(обработки)";
                }
                else if (rowIndex == 5)
                {
                    return "16 Итого Б в национальной валюте (по графам с 12 по 15)";
                }
                else if (rowIndex == 6)
                {
                    return "17 Количество оцениваемых товаров";
                }
                else if (rowIndex == 7)
                {
                    return "18 ЗАЯВЛЕННАЯ ТАМОЖЕННАЯ СТОИМОСТЬ (11 - 16) х 17\r\n(а) в национальной валюте";
                }
                else if (rowIndex == 9)
                {
                    return "Таможенная стоимость указанная в ДТ";
                }
            }

            // Same guard as in the other getters: label cells with no text, and any other column
            // of 1000 or more, read as null.
            if (columnIndex >= 1000)
            {
                return null;
            }

            if (rowIndex == 0)
            {
                // Row 0 returns Method46Basis itself rather than a field inside it, unlike every
                // other row. The setter has no matching branch for it.
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Basis;
            }
            else if (rowIndex == 1)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.AgentCharge;
            }
            else if (rowIndex == 2)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.UnionTransportCharge;
            }
            else if (rowIndex == 3)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.UnionTaxPayment;
            }
            else if (rowIndex == 4)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.ProcessingAddedCost;
            }
            else if (rowIndex == 5)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.Method46Deduction.TotalDeductionAmount;
            }
            else if (rowIndex == 6)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod46.DeclaratedGoodsQuantity;
            }
            else if (rowIndex == 7)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost;
            }
            else if (rowIndex == 8)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost;
            }
            else if (rowIndex == 9)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DT_G45;
            }

            // Unmapped rows read as null.
            return null;
        }

        /// <summary>
        /// DTS56 getter over rows 0-15, matching Count's 16. Only row 0 has a Group label, checked
        /// in one combined condition.
        /// </summary>
        public object GetPropertyValue56(int rowIndex, int columnIndex)
        {
            // Any other row of column 1000 also fails the 1001 test, so it reaches the >= 1000
            // guard and reads null.
            if (columnIndex == 1000 && rowIndex == 0)
            {
                return "А. Основа для\r\nрасчета *";
            }

            if (columnIndex == 1001)
            {
                if (rowIndex == 0)
                {
                    return "11 Расходы производителя по изготовлению/приобретению\r\nматериалов и расходы на производство, а также на иные\r\nоперации, связанные с производством ввозимых товаров\r\nв том числе: ";
                }
                else if (rowIndex == 1)
                {
                    return "(а) расходы на тару и упаковку";
                }
                else if (rowIndex == 2)
                {
                    return "(б) расходы на проектирование, разработку, инженерную,\r\nконструкторскую работу, художественное оформление,\r\nдизайн, эскизы и чертежи, выполненные на таможенной\r\nтерритории Таможенного союза и  необходимые для\r\nпроизводства оцениваемых товаров в пределах,\r\nоплаченных производителем";
                }
                else if (rowIndex == 3)
                {
                    return "12 Расходы, связанные с производством ввозимых товаров, в\r\nтом числе:\r\nсоответствующим образом распределенная стоимость\r\nследующих товаров и услуг, прямо или косвенно\r\nпредоставленных бесплатно или по\r\nсниженной цене для использования в связи с\r\nпроизводством и продажей для вывоза на \r\nтаможенную территорию Таможенного союза\r\nоцениваемых товаров:";
                }
                else if (rowIndex == 4)
                {
                    return "(а) сырья, материалов, деталей, полуфабрикатов и тому\r\nподобных предметов, из которых состоят ввозимые товары";
                }
                else if (rowIndex == 5)
                {
                    return "(б) инструментов, штампов, форм и других подобных\r\nпредметов, использованных при производстве ввозимых\r\nтоваров";
                }
                else if (rowIndex == 6)
                {
                    return "(в) материалов, израсходованных при производстве\r\nввозимых товаров";
                }
                else if (rowIndex == 7)
                {
                    return "(г) проектирования, разработки, инженерной,\r\nконструкторской работы, художественного оформления,\r\nдизайна, эскизов и чертежей, выполненных вне\r\nтаможенной территории Таможенного союза и\r\nнеобходимых для производства ввозимых товаров";
                }
                else if (rowIndex == 8)
                {
                    return "13 Сумма прибыли и коммерческих и управленческих\r\nрасходов";
                }
                else if (rowIndex == 9)
                {
                    return "14 Расходы по перевозке (транспортировке) товаров до\r\nместа прибытия на таможенную территорию Таможенного союза";
                }
                else if (rowIndex == 10)
                {
                    return "14 Наименование (название) места";
                }
                else if (rowIndex == 11)
                {
                    // Row 11's description is an empty string, while row 14 has no branch and
                    // reads null.
                    return "";
                }
                else if (rowIndex == 12)
                {
                    return "16 Расходы на страхование в связи с операциями,\r\nуказанными в графах 14 и 15";
                }
                else if (rowIndex == 13)
                {
                    return "17 ТАМОЖЕННАЯ СТОИМОСТЬ ОЦЕНИВАЕМЫХ ТОВАРОВ\r\n(итого по графам с 11 по 16)\r\n(а) в национальной валюте государства-члена Таможенного союза";
                }
                else if (rowIndex == 15)
                {
                    return "Таможенная стоимость указанная в ДТ";
                }
            }

            // Label cells with no text, and other columns of 1000 or more, stop here with null.
            if (columnIndex >= 1000)
            {
                return null;
            }

            if (rowIndex == 0)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.ProductionStoreExpense;
            }
            else if (rowIndex == 1)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.PackageExpenses;
            }
            else if (rowIndex == 2)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.DesignPaymentProduction;
            }
            else if (rowIndex == 3)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.GoodsCost;
            }
            else if (rowIndex == 4)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.StoreCost;
            }
            else if (rowIndex == 5)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.ProductionToolkitCost;
            }
            else if (rowIndex == 6)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.ConsumablesCost;
            }
            else if (rowIndex == 7)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.DesignPayment;
            }
            else if (rowIndex == 8)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.CommerceExpense;
            }
            else if (rowIndex == 9)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.BorderTransportCharges;
            }
            else if (rowIndex == 10)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.BorderPlace;
            }
            else if (rowIndex == 11)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.LoadCharges;
            }
            else if (rowIndex == 12)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod56.Method56Basis.InsuranceCharges;
            }
            else if (rowIndex == 13)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost;
            }
            else if (rowIndex == 14)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost;
            }
            else if (rowIndex == 15)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DT_G45;
            }

            return null;
        }

        /// <summary>
        /// DTS6_1 getter over rows 0-23, matching Count's 24. Group headers sit at rows 0, 4 and
        /// 17, the first row of each of the three sections the setter follows. Description labels
        /// cover rows 3-21 and 23, so rows 0-2 and 22 read null in that column.
        /// </summary>
        public object GetPropertyValue6_1(int rowIndex, int columnIndex)
        {
            if (columnIndex == 1000)
            {
                if (rowIndex == 0)
                {
                    return "А. Основа для\r\nрасчета";
                }
                else if (rowIndex == 4)
                {
                    return "Б. Дополнительные\r\nначисления";
                }
                else if (rowIndex == 17)
                {
                    return "В. Вычеты";
                }
            }

            if (columnIndex == 1001)
            {
                if (rowIndex == 3)
                {
                    return "12 Итого А в национальной валюте";
                }
                else if (rowIndex == 4)
                {
                    return "13 Расходы, произведенные покупателем на:\r\n(а) вознаграждения посреднику (агенту), брокеру,\r\nза исключением вознаграждений за закупку товаров";
                }
                else if (rowIndex == 5)
                {
                    return "(б) тару и упаковку";
                }
                else if (rowIndex == 6)
                {
                    return "14 Соответствующим образом распределенная стоимость\r\nследующих товаров и услуг, прямо или косвенно\r\nпредоставленных покупателем бесплатно или по\r\nсниженной цене для использования в связи с\r\nпроизводством и продажей для вывоза оцениваемых\r\nтоваров на таможенную территорию\r\nТаможенного союза, в размере, не включенном в цену,\r\nфактически уплаченную или подлежащую уплате:\r\n(а) сырья, материалов, деталей, полуфабрикатов и тому\r\nподобных предметов, из которых состоят ввозимые товары";
                }
                else if (rowIndex == 7)
                {
                    return "(б) инструментов, штампов, форм и других подобных\r\nпредметов, использованных при производстве ввозимых\r\nтоваров";
                }
                else if (rowIndex == 8)
                {
                    return "(в) материалов, израсходованных при производстве\r\nввозимых товаров";
                }
                else if (rowIndex == 9)
                {
                    return "(г) проектирования, разработки, инженерной,\r\nконструкторской работы, художественного оформления,\r\nдизайна, эскизов и чертежей, выполненных вне\r\nтаможенной территорииТаможенного союза и\r\nнеобходимых для производства ввозимых товаров";
                }
                else if (rowIndex == 10)
                {
                    return "15 Лицензионные и иные подобные платежи за\r\nиспользование объектов интеллектуальной\r\nсобственности";
                }
                else if (rowIndex == 11)
                {
                    return "16 Часть дохода (выручки), полученного в результате\r\nпоследующей продажи, распоряжения иным способом или\r\nиспользования товаров, которая прямо или косвенно\r\nпричитается продавцу";
                }
                else if (rowIndex == 12)
                {
                    return "17 Расходы по перевозке (транспортировке) товаров до\r\nместа прибытия на таможенную территорию\r\nтаможенного союза";
                }
                else if (rowIndex == 13)
                {
                    return "17 Наименование (название) места";
                }
                else if (rowIndex == 14)
                {
                    return "18 Расходы по погрузке, разгрузке/перегрузке товаров и\r\nиным операциям, связанным с перевозкой до\r\nместа прибытия на таможенную территорию\r\nтаможенного союза";
                }
                else if (rowIndex == 15)
                {
                    return "19 Расходы на страхование в связи с операциями, указанными\r\nв графах 17 и 18";
                }
                else if (rowIndex == 16)
                {
                    return "20 Итого Б в национальной валюте";
                }
                else if (rowIndex == 17)
                {
                    return "21 Расходы на строительство, возведение, сборку, монтаж,\r\nобслуживание или оказание технического содействия,\r\nпроизводимые после прибытия ввоза товаров на\r\nтаможенную территорию таможенного союза";
                }
                else if (rowIndex == 18)
                {
                    return "22 Расходы по перевозке (транспортировке) товаров после их\r\nприбытия на таможенную территорию\r\nтаможенного союза";
                }
                else if (rowIndex == 19)
                {
                    return "23 Пошлины, налоги и сборы, уплачиваемые на\r\nтаможенной территории таможенного союза в связи с\r\nввозом или продажей ввозимых товаров";
                }
                else if (rowIndex == 20)
                {
                    return "24 Итого В в национальной валюте";
                }
                else if (rowIndex == 21)
                {
                    return "25 ЗАЯВЛЕННАЯ ТАМОЖЕННАЯ СТОИМОСТЬ (А + Б - В)\r\n(а) в НАЦИОНАЛЬНОЙ ВАЛЮТЕ";
                }
                else if (rowIndex == 23)
                {
                    return "Таможенная стоимость указанная в ДТ";
                }
            }

            // Only goods positions pass this guard, so the indexer below always receives a
            // position taken from the goods columns, provided the grid uses those columns.
            if (columnIndex >= 1000)
            {
                return null;
            }

            // Goods rows 0-22 mirror SetPropertyValue6_1 one for one; only row 23 cannot be
            // written.
            if (rowIndex == 0)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.DealCurrencyAmount;
            }
            else if (rowIndex == 1)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.DealNationalAmount;
            }
            else if (rowIndex == 2)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.IndirectNationalPayment;
            }
            else if (rowIndex == 3)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1CalculationBasis.BasisNationalAmount;
            }
            else if (rowIndex == 4)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.AgentBonus;
            }
            else if (rowIndex == 5)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.PackageExpenses;
            }
            else if (rowIndex == 6)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.StoreCost;
            }
            else if (rowIndex == 7)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.ProductionToolkitCost;
            }
            else if (rowIndex == 8)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.WorkingStockCost;
            }
            else if (rowIndex == 9)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.DesignPayment;
            }
            else if (rowIndex == 10)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.IntellectualPropertyPayment;
            }
            else if (rowIndex == 11)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.SellerIncome;
            }
            else if (rowIndex == 12)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.BorderTransportCharges;
            }
            else if (rowIndex == 13)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.BorderPlace;
            }
            else if (rowIndex == 14)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.LoadCharges;
            }
            else if (rowIndex == 15)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.InsuranceCharges;
            }
            else if (rowIndex == 16)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.TotalAdditionalSum;
            }
            else if (rowIndex == 17)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.BuildingAmount;
            }
            else if (rowIndex == 18)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.UnionTransportCharge;
            }
            else if (rowIndex == 19)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.UnionTaxPayment;
            }
            else if (rowIndex == 20)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DTS_CUCustomsCostCalculation.DTSMethod1.Method1Deduction.TotalDeductionAmount;
            }
            else if (rowIndex == 21)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].NationalDeclaredCustomsCost;
            }
            else if (rowIndex == 22)
            {
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DollarDeclaredCustomsCost;
            }
            else if (rowIndex == 23)
            {
                // DT_G45 is the last row in every layout (20, 9, 15, 23). It always sits one row
                // after the DollarDeclaredCustomsCost row, and none of the setters write it.
                return fData.DTSout_CUGoodsCustomsCost[columnIndex].DT_G45;
            }

            return null;
        }
        #region ITypedList

        /// <summary>
        /// The list accessors passed in are ignored, so the same column collection is returned for
        /// every request. The collection is the one built in the constructor.
        /// </summary>
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] descs)
        {
            return fColumnCollection;
        }

        /// <summary>
        /// Returns an empty name, whatever accessors are passed.
        /// </summary>
        string ITypedList.GetListName(PropertyDescriptor[] descs)
        {
            return "";
        }

        #endregion

        #region IList

        /// <summary>
        /// Row counts are fixed per method and equal one more than the highest row each getter
        /// handles: 21 for DTS236 (rows 0-20), 10 for DTS46, 16 for DTS56 and 24 for DTS6_1. The
        /// number of goods changes only the columns, never the rows. Adding a form row means
        /// raising this number together with the getter and setter branches.
        /// </summary>
        public virtual int Count
        {
            get
            {

                switch (fListType)
                {
                    case DTSEditListType.DTS236:
                        {
                            return 21;
                        }

                    case DTSEditListType.DTS46:
                        {
                            return 10;
                        }

                    case DTSEditListType.DTS56:
                        {
                            return 16;
                        }

                    case DTSEditListType.DTS6_1:
                        {
                            return 24;
                        }

                    default:
                        {
                            throw new Exception("DTSEditList.Count: Неопределен метод ДТС");
                        }
                }
            }
        }

        public virtual bool IsSynchronized
        {
            get
            {
                return true;
            }
        }

        public virtual object SyncRoot
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// IsReadOnly false together with IsFixedSize true means existing cells may change but the
        /// row set cannot grow or shrink. That is why Add, Insert, Remove, RemoveAt and Clear throw
        /// NotSupportedException.
        /// </summary>
        public virtual bool IsFixedSize
        {
            get
            {
                return true;
            }
        }

        public virtual IEnumerator GetEnumerator()
        {
            return null;
        }

        public virtual void CopyTo(Array array, int fIndex)
        {
        }

        /// <summary>
        /// Rows are fixed by Count, so adding one is refused.
        /// </summary>
        public virtual int Add(object val)
        {
            throw new NotSupportedException();
        }

        public virtual void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Contains and IndexOf are not supported either, so code that looks up rows by value gets
        /// NotSupportedException. Rows can only be reached by index.
        /// </summary>
        public virtual bool Contains(object val)
        {
            throw new NotSupportedException();
        }

        public virtual int IndexOf(object val)
        {
            throw new NotSupportedException();
        }

        public virtual void Insert(int fIndex, object val)
        {
            throw new NotSupportedException();
        }

        public virtual void Remove(object val)
        {
            throw new NotSupportedException();
        }

        public virtual void RemoveAt(int fIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the requested index itself as the row object, so this[3] yields the boxed int 3,
        /// and the index is not checked against Count. The row object carries no data beyond its
        /// position. Cell contents live in fData and are reached through GetPropertyValue and
        /// SetPropertyValue, which use the same row number.
        /// </summary>
        object IList.this[int fIndex]
        {
            get
            {
                return fIndex;
            }
            // Assigning a row is silently ignored, because cell values change only through
            // SetPropertyValue.
            set
            {
            }
        }
        #endregion
    }
}
