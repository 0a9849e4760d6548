/*
 * Runs every document from ResolveDocumentPaths against every row of BuildScenarioMatrix, 36 runs
 * per test. The current NDS code is compared with LegacyNdsOracle in the first test and with
 * LegacyProductionBaselineFromCommit in the second. Each run installs the three scopes, loads the
 * document and snapshots the deterministic rates. It then checks the default rate once, four
 * values for each non-total goody, and the whole document once through
 * GTDComparer.Compare47GTDFluent. Mismatches are collected rather than asserted one by one, so a
 * single run reports all of them, and the test fails at the end if any exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using BrokerDataClasses;
using BrokerDataClasses.Property;
using Cat.Desktop.SDK.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DocumentsTest.G47
{
    partial class NdsRefactorDiffTests
    {
        /// <summary>
        /// Reference values come from the snapshot of the injected rates, so the current code and
        /// the oracle see the same four rates. The per-goody checks run GetNDSRates on the loaded
        /// gtd, which is why the whole-document comparison loads the file again for both sides.
        /// </summary>
        [TestMethod]
        [TestCategory("Diff")]
        [TestCategory("G47")]
        public void CurrentNdsLogic_MatchesLegacyOracle_OnRealDocuments_AndScenarioMatrix()
        {
            List<ScenarioDefinition> scenarios = BuildScenarioMatrix();
            List<string> documents = ResolveDocumentPaths();
            List<string> mismatches = new List<string>();
            int checks = 0;

            Log("NDS diff-testing started.");
            Log("Checks: GetDefaultNDS(date), HasRatesForTnved, BaseRate, RatesSignature, SelectedNDS, full G47 compare via GTDComparer.Compare47GTDFluent.");
            // scenario-runs is the product of the two counts, so 6 documents and 6 scenarios log
            // 36.
            Log($"Scope: documents={documents.Count}, scenarios={scenarios.Count}, scenario-runs={documents.Count * scenarios.Count}.");

            foreach (string path in documents)
            {
                foreach (ScenarioDefinition scenario in scenarios)
                {
                    int scenarioChecks = 0;
                    Log($"Scenario start: doc='{Path.GetFileName(path)}', {DescribeScenario(scenario)}");

                    using G47SettingsScope g47Scope = new G47SettingsScope(scenario);
                    using SelectRatesScope selectRatesScope = new SelectRatesScope();
                    using DeterministicNdsRatesScope ratesScope = new DeterministicNdsRatesScope(scenario.DateCalculate);

                    // The three using declarations above end with this loop iteration and dispose
                    // in reverse order: rates, then the selection delegate, then the G47 settings.
                    // The next scenario therefore starts from the pre-run state.
                    GTD gtd = LoadDocument(path, scenario);
                    // Read after the scope has cleared and reseeded NdsRatesContext, so the
                    // snapshot holds the rates the current code uses in this run.
                    List<RateInfo> ratesSnapshot = ratesScope.GetRatesSnapshot();
                    // Used only by Rates.GetRateString inside the reference calculations.
                    var sprCurrency = (BrokerDataClasses.Spr.sprCurrency)AppData.Dictionarys.GetDictionary(12);
                    var sprUnits = (BrokerDataClasses.Spr.sprUnits)AppData.Dictionarys.GetDictionary(2);

                    // Loads for gtd.DateCalculate, the same day the scope loaded, since
                    // LoadDocument set it to scenario.DateCalculate.Date.
                    NdsRatesContext.Load(gtd.DateCalculate);

                    // One default-rate check per run, against the day-based 12/16 switch.
                    decimal expectedDefaultNds = LegacyNdsOracle.GetDefaultNds(gtd.DateCalculate);
                    decimal currentDefaultNds = G47Property.GetDefaultNDS(gtd.DateCalculate);
                    scenarioChecks++;
                    if (currentDefaultNds != expectedDefaultNds)
                    {
                        AddMismatch(mismatches, $"[{scenario.Name}] {path}: GetDefaultNDS mismatch. current={currentDefaultNds}, legacy={expectedDefaultNds}");
                    }

                    foreach (GTDGoody goody in gtd.Goodys.Where(g => !g.IsTotalGoody))
                    {
                        // Emptied for each goody, as in the document builders.
                        Rates.list_autorate.Clear();
                        // The trimmed code feeds the context and signature checks. A null g33
                        // becomes an empty string, for which both HasRatesForTnved references
                        // return false.
                        string tnved = (goody.g33 ?? string.Empty).Trim();
                        string[] documentCodes = GetDocumentCodes(goody);

                        bool hasCurrentRates = NdsRatesContext.HasRatesForTnved(tnved);
                        bool hasExpectedRates = LegacyNdsOracle.HasRatesForTnved(tnved, ratesSnapshot);
                        scenarioChecks++;
                        if (hasCurrentRates != hasExpectedRates)
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: HasRatesForTnved mismatch. current={hasCurrentRates}, legacy={hasExpectedRates}, tnved='{tnved}'");
                        }

                        // Only TaxAdvalor is compared, so base rates from different groups with
                        // the same tax count as equal.
                        decimal? currentBaseTax = NdsRatesContext.GetBaseRate(tnved)?.TaxAdvalor;
                        decimal? expectedBaseTax = LegacyNdsOracle.GetBaseRate(tnved, ratesSnapshot)?.TaxAdvalor;
                        scenarioChecks++;
                        if (currentBaseTax != expectedBaseTax)
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: BaseRate mismatch. current={FormatRate(currentBaseTax)}, legacy={FormatRate(expectedBaseTax)}, tnved='{tnved}'");
                        }

                        string currentSignature = NdsRatesContext.GetRatesSignature(tnved, documentCodes);
                        string expectedSignature = LegacyNdsOracle.GetRatesSignature(tnved, documentCodes, ratesSnapshot);
                        scenarioChecks++;
                        if (!string.Equals(currentSignature, expectedSignature, StringComparison.Ordinal))
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: RatesSignature mismatch. current='{currentSignature}', legacy='{expectedSignature}', docs='{string.Join(",", documentCodes)}'");
                        }

                        // The oracle starts from, and may return, the goody's existing
                        // SelectedNDS. It therefore has to see the value as loaded, before
                        // GetNDSRates(false) writes the current result that is read next.
                        decimal legacySelected = LegacyNdsOracle.PredictSelectedNds(goody, ratesSnapshot, AppData.Properties.G47.UseCustomNDS, AppData.Properties.G47.NDS, sprCurrency, sprUnits);
                        // The current selection runs with false here, while
                        // BuildCurrentCalculatedGtd passes true. The value this call leaves in
                        // SelectedNDS is the one compared.
                        goody.GetNDSRates(false);

                        decimal currentSelected = goody.SelectedNDS;
                        scenarioChecks++;
                        if (currentSelected != legacySelected)
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: SelectedNDS mismatch. current={currentSelected}, legacy={legacySelected}, tnved='{tnved}', docs='{string.Join(",", documentCodes)}'");
                        }
                    }

                    // Both documents are loaded fresh from the file, so the per-goody calls above
                    // do not affect them, and both are built under the same active scopes.
                    GTD expectedGtd = BuildLegacyOracleCalculatedGtd(path, scenario, ratesSnapshot, sprCurrency, sprUnits);
                    GTD actualGtd = BuildCurrentCalculatedGtd(path, scenario);

                    scenarioChecks++;
                    try
                    {
                        // Throws AssertFailedException on any difference. The catch records the
                        // message so the remaining scenarios still run.
                        GTDComparer.Compare47GTDFluent(expectedGtd, actualGtd);
                    }
                    catch (AssertFailedException ex)
                    {
                        AddMismatch(mismatches, $"[{scenario.Name}] {path}: G47 comparer mismatch. {ex.Message}");
                    }

                    checks += scenarioChecks;
                    Log($"Scenario done: doc='{Path.GetFileName(path)}', scenario='{scenario.Name}', checks={scenarioChecks}, mismatches={mismatches.Count}.");
                }
            }

            Log($"NDS diff-testing finished. Total checks={checks}, mismatches={mismatches.Count}.");

            if (mismatches.Count > 0)
            {
                // Only the first MaxMismatchReport mismatches go into the failure message, while
                // the reported count covers all of them.
                string sample = string.Join(Environment.NewLine, mismatches.Take(MaxMismatchReport));
                Assert.Fail($"Найдены расхождения current vs legacy: {mismatches.Count}.{Environment.NewLine}{sample}");
            }
        }

        /// <summary>
        /// Same loop as the first test, but the expected values come from
        /// ReducedNdsRatesContextFromCommit, which is seeded with clones of the snapshot for each
        /// run.
        /// </summary>
        [TestMethod]
        [TestCategory("Diff")]
        [TestCategory("G47")]
        public void CurrentNdsLogic_MatchesLegacyProductionBaselineFromCommit_OnRealDocuments_AndScenarioMatrix()
        {
            List<ScenarioDefinition> scenarios = BuildScenarioMatrix();
            List<string> documents = ResolveDocumentPaths();
            List<string> mismatches = new List<string>();
            int checks = 0;

            Log("NDS diff-testing started (legacy production baseline from commit 4f2733f8).");
            Log("Checks: GetDefaultNDS(date), HasRatesForTnved, BaseRate, RatesSignature, SelectedNDS, full G47 compare via GTDComparer.Compare47GTDFluent.");
            Log($"Scope: documents={documents.Count}, scenarios={scenarios.Count}, scenario-runs={documents.Count * scenarios.Count}.");

            foreach (string path in documents)
            {
                foreach (ScenarioDefinition scenario in scenarios)
                {
                    int scenarioChecks = 0;
                    Log($"Scenario start: doc='{Path.GetFileName(path)}', {DescribeScenario(scenario)}");

                    using G47SettingsScope g47Scope = new G47SettingsScope(scenario);
                    using SelectRatesScope selectRatesScope = new SelectRatesScope();
                    using DeterministicNdsRatesScope ratesScope = new DeterministicNdsRatesScope(scenario.DateCalculate);

                    GTD gtd = LoadDocument(path, scenario);
                    List<RateInfo> ratesSnapshot = ratesScope.GetRatesSnapshot();
                    var sprCurrency = (BrokerDataClasses.Spr.sprCurrency)AppData.Dictionarys.GetDictionary(12);
                    var sprUnits = (BrokerDataClasses.Spr.sprUnits)AppData.Dictionarys.GetDictionary(2);

                    // Seeds the second reference with clones of the snapshot and pins its loaded
                    // day, so the Load calls inside PredictSelectedNds keep these rates.
                    SetupLegacyProductionBaselineRates(scenario.DateCalculate, ratesSnapshot);

                    NdsRatesContext.Load(gtd.DateCalculate);

                    decimal expectedDefaultNds = LegacyProductionBaselineFromCommit.GetDefaultNds(gtd.DateCalculate);
                    decimal currentDefaultNds = G47Property.GetDefaultNDS(gtd.DateCalculate);
                    scenarioChecks++;
                    if (currentDefaultNds != expectedDefaultNds)
                    {
                        AddMismatch(mismatches, $"[{scenario.Name}] {path}: GetDefaultNDS mismatch. current={currentDefaultNds}, legacyProduction={expectedDefaultNds}");
                    }

                    foreach (GTDGoody goody in gtd.Goodys.Where(g => !g.IsTotalGoody))
                    {
                        Rates.list_autorate.Clear();
                        string tnved = (goody.g33 ?? string.Empty).Trim();
                        string[] documentCodes = GetDocumentCodes(goody);

                        bool hasCurrentRates = NdsRatesContext.HasRatesForTnved(tnved);
                        bool hasExpectedRates = LegacyProductionBaselineFromCommit.ReducedNdsRatesContextFromCommit.HasRatesForTnved(tnved);
                        scenarioChecks++;
                        if (hasCurrentRates != hasExpectedRates)
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: HasRatesForTnved mismatch. current={hasCurrentRates}, legacyProduction={hasExpectedRates}, tnved='{tnved}'");
                        }

                        decimal? currentBaseTax = NdsRatesContext.GetBaseRate(tnved)?.TaxAdvalor;
                        decimal? expectedBaseTax = LegacyProductionBaselineFromCommit.ReducedNdsRatesContextFromCommit.GetBaseRate(tnved)?.TaxAdvalor;
                        scenarioChecks++;
                        if (currentBaseTax != expectedBaseTax)
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: BaseRate mismatch. current={FormatRate(currentBaseTax)}, legacyProduction={FormatRate(expectedBaseTax)}, tnved='{tnved}'");
                        }

                        string currentSignature = NdsRatesContext.GetRatesSignature(tnved, documentCodes);
                        string expectedSignature = LegacyProductionBaselineFromCommit.ReducedNdsRatesContextFromCommit.GetRatesSignature(tnved, documentCodes);
                        scenarioChecks++;
                        if (!string.Equals(currentSignature, expectedSignature, StringComparison.Ordinal))
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: RatesSignature mismatch. current='{currentSignature}', legacyProduction='{expectedSignature}', docs='{string.Join(",", documentCodes)}'");
                        }

                        // Reads the goody's SelectedNDS before GetNDSRates(false) replaces it, as
                        // in the first test. This call can also fill TRStr on the stored rates it
                        // picks up as candidates.
                        decimal legacySelected = LegacyProductionBaselineFromCommit.PredictSelectedNds(goody, gtd.DateCalculate, AppData.Properties.G47.UseCustomNDS, AppData.Properties.G47.NDS, sprCurrency, sprUnits);
                        goody.GetNDSRates(false);

                        decimal currentSelected = goody.SelectedNDS;
                        scenarioChecks++;
                        if (currentSelected != legacySelected)
                        {
                            AddMismatch(mismatches, $"[{scenario.Name}] {path} goody#{goody.GoodyNum}: SelectedNDS mismatch. current={currentSelected}, legacyProduction={legacySelected}, tnved='{tnved}', docs='{string.Join(",", documentCodes)}'");
                        }
                    }

                    // The builder seeds the store again, so the expected document starts from
                    // fresh clones rather than rates whose Comment and TRStr were set during the
                    // per-goody loop.
                    GTD expectedGtd = BuildLegacyProductionCalculatedGtd(path, scenario, ratesSnapshot, sprCurrency, sprUnits);
                    GTD actualGtd = BuildCurrentCalculatedGtd(path, scenario);

                    scenarioChecks++;
                    try
                    {
                        GTDComparer.Compare47GTDFluent(expectedGtd, actualGtd);
                    }
                    catch (AssertFailedException ex)
                    {
                        AddMismatch(mismatches, $"[{scenario.Name}] {path}: G47 comparer mismatch vs legacy production. {ex.Message}");
                    }

                    checks += scenarioChecks;
                    Log($"Scenario done: doc='{Path.GetFileName(path)}', scenario='{scenario.Name}', checks={scenarioChecks}, mismatches={mismatches.Count}.");
                }
            }

            Log($"NDS diff-testing finished (legacy production baseline). Total checks={checks}, mismatches={mismatches.Count}.");

            if (mismatches.Count > 0)
            {
                string sample = string.Join(Environment.NewLine, mismatches.Take(MaxMismatchReport));
                Assert.Fail($"Найдены расхождения current vs legacy production baseline: {mismatches.Count}.{Environment.NewLine}{sample}");
            }
        }

        /// <summary>
        /// Builds the expected document. Each non-total goody gets the LegacyNdsOracle prediction
        /// written into SelectedNDS, followed by CalcG47Lines(true) on that goody, and
        /// DoCalcGB(false, true) runs once after every goody is set. The custom settings are read
        /// from AppData.Properties.G47, so this must run inside G47SettingsScope.
        /// </summary>
        private static GTD BuildLegacyOracleCalculatedGtd(
            string path,
            ScenarioDefinition scenario,
            IEnumerable<RateInfo> ratesSnapshot,
            BrokerDataClasses.Spr.sprCurrency sprCurrency,
            BrokerDataClasses.Spr.sprUnits sprUnits)
        {
            GTD gtd = LoadDocument(path, scenario);

            foreach (GTDGoody goody in gtd.Goodys.Where(g => !g.IsTotalGoody))
            {
                Rates.list_autorate.Clear();
                decimal expectedTax = LegacyNdsOracle.PredictSelectedNds(
                    goody,
                    ratesSnapshot,
                    AppData.Properties.G47.UseCustomNDS,
                    AppData.Properties.G47.NDS,
                    sprCurrency,
                    sprUnits);

                // The prediction starts from the freshly loaded SelectedNDS, so it has to be
                // computed before this assignment overwrites it.
                goody.SelectedNDS = expectedTax;
                goody.CalcG47Lines(true);
            }

            gtd.DoCalcGB(false, true);
            return gtd;
        }

        /// <summary>
        /// Same steps as the oracle builder, but PredictSelectedNds from
        /// LegacyProductionBaselineFromCommit reads its seeded store, and ratesSnapshot is used
        /// only to reseed that store.
        /// </summary>
        private static GTD BuildLegacyProductionCalculatedGtd(
            string path,
            ScenarioDefinition scenario,
            IEnumerable<RateInfo> ratesSnapshot,
            BrokerDataClasses.Spr.sprCurrency sprCurrency,
            BrokerDataClasses.Spr.sprUnits sprUnits)
        {
            GTD gtd = LoadDocument(path, scenario);

            // Seeded after LoadDocument and before any prediction, since every PredictSelectedNds
            // call reads the store.
            SetupLegacyProductionBaselineRates(scenario.DateCalculate, ratesSnapshot);

            foreach (GTDGoody goody in gtd.Goodys.Where(g => !g.IsTotalGoody))
            {
                Rates.list_autorate.Clear();
                decimal expectedTax = LegacyProductionBaselineFromCommit.PredictSelectedNds(
                    goody,
                    gtd.DateCalculate,
                    AppData.Properties.G47.UseCustomNDS,
                    AppData.Properties.G47.NDS,
                    sprCurrency,
                    sprUnits);

                goody.SelectedNDS = expectedTax;
                goody.CalcG47Lines(true);
            }

            gtd.DoCalcGB(false, true);
            return gtd;
        }

        /// <summary>
        /// Clear must come first because it resets the loaded day to MinValue. The clones are added
        /// next, and SetLoadedDateForTests pins date.Date so a later Load for that day keeps them.
        /// Each rate is cloned again, so writes made through the store do not reach the caller's
        /// snapshot.
        /// </summary>
        private static void SetupLegacyProductionBaselineRates(DateTime date, IEnumerable<RateInfo> ratesSnapshot)
        {
            LegacyProductionBaselineFromCommit.ReducedNdsRatesContextFromCommit.Clear();
            foreach (RateInfo rate in ratesSnapshot)
            {
                LegacyProductionBaselineFromCommit.ReducedNdsRatesContextFromCommit.AddRate(LegacyNdsOracle.CloneRate(rate)!);
            }
            LegacyProductionBaselineFromCommit.ReducedNdsRatesContextFromCommit.SetLoadedDateForTests(date);
        }
    }
}
