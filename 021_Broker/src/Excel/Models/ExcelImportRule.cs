/*
 * Pairs a predicate over the selected parameter ids with its failure message.
 */
namespace Broker.Excel.Models
{
    using System;
    using System.Collections.Generic;

    public class ExcelImportRule
    {
        public string MessageForError { get; set; }

        public Func<IEnumerable<string>, bool> RuleIdListPredicate { get; set; }

    }
}
