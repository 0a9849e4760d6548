/*
 * Runs document saves so that a failure is reported to the user rather than thrown. Each method
 * runs a save, and on an exception shows an error window with a message chosen by the exception
 * kind. It then increments one failure counter and returns false; on success it returns true.
 */
using System;
using System.Windows;
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.StatementDT;
using CommonLib;
using Sector.Core;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using CommonLib.Services;

namespace Broker.Services
{
    using GTD = BrokerDataClasses.GTD;
    using KDT = BrokerDataClasses.KDT.KDT;
    using KDTKTS = BrokerDataClasses.KDTKTS.KDTKTS;
    using PGC = BrokerDataClasses.PaymentGuaranteeCalculation.PGC;
    using StatementDT = BrokerDataClasses.StatementDT.StatementDT;

    public static class SaveService
    {
        /// <summary>
        /// SqlException and SqlNullValueException each get their own message, and the final catch
        /// takes every other exception. No exception from Save reaches the caller.
        /// </summary>
        public static bool SaveProtected(SaveObject obj, Window owner = null)
        {
            try
            {
                obj.Save();
            }
            catch (SqlException err)
            {
                SendErrorWindow.ShowError(@"Ошибка в sql-запросе при сохранении в базу", err, owner);
                Metrics.Inc("allDocuments_saveProtected_failed");
                return false;
            }
            catch (SqlNullValueException err)
            {
                SendErrorWindow.ShowError(@"Попытка записи нулевого значения в not-null поле", err, owner);
                Metrics.Inc("allDocuments_saveProtected_failed");
                return false;
            }
            catch (Exception err)
            {
                SendErrorWindow.ShowError(@"Ошибка сохранения, отличная от sql-ошибок", err, owner);
                Metrics.Inc("allDocuments_saveProtected_failed");
                return false;
            }

            return true;
        }


        public static bool SaveAsProtected(SaveObject obj, Window owner = null)
        {
            try
            {
                // SaveAs is dispatched by runtime type, checked in this order. Any other type
                // raises an exception, which the general handler turns into an error window and a
                // false result.
                if (obj is GTD declaration)
                    declaration.SaveAs();
                else if (obj is KDT kdt)
                    kdt.SaveAs();
                else if (obj is KDTKTS kdtKts)
                    kdtKts.SaveAs();
                else if (obj is PGC pgc)
                    pgc.SaveAs();
                else if (obj is StatementDT statement)
                    statement.SaveAs();
                else
                    throw new Exception(@"Тип объекта для вызова метода SaveAs() не определен.");
            }
            catch (SqlException err)
            {
                SendErrorWindow.ShowError(@"Ошибка в sql-запросе при сохранении в базу", err, owner);
                Metrics.Inc("allDocuments_saveProtected_failed");
                return false;
            }
            catch (SqlNullValueException err)
            {
                SendErrorWindow.ShowError(@"Попытка записи нулевого значения в not-null поле", err, owner);
                Metrics.Inc("allDocuments_saveProtected_failed");
                return false;
            }
            catch (Exception err)
            {
                SendErrorWindow.ShowError(@"Ошибка сохранения, отличная от sql-ошибок", err, owner);
                Metrics.Inc("allDocuments_saveProtected_failed");
                return false;
            }

            return true;
        }
    }
}
