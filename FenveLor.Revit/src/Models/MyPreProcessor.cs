/*
 * Failure handling hooks for Revit transactions. MyPreProcessor uses the transaction's name to
 * decide whether failures roll the transaction back or only have their warnings cleared.
 * HideAndAcceptDuplicateTypeNamesHandler answers duplicate type name conflicts when elements are
 * copied.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    public class MyPreProcessor : IFailuresPreprocessor
    {
        /// <summary>
        /// For the three named import transactions, warnings are deleted one at a time until the
        /// first error. That error's text goes to LINKo7GV._sErrorMessage, the remaining warnings
        /// are cleared and the transaction rolls back. Names must match exactly. For any other
        /// transaction only warnings are deleted and Continue is returned.
        /// </summary>
        FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            String transactionName = failuresAccessor.GetTransactionName();
            IList<FailureMessageAccessor> fmas = failuresAccessor.GetFailureMessages();
            if (fmas.Count == 0) // no failure messages, continue normally
            {
                return FailureProcessingResult.Continue;
            }
            if ((transactionName.Equals("CreateImportedAcad") == true) || (transactionName.Equals("ManualConnect")) || (transactionName.Equals("CreateFromAcad") == true))
            {
                foreach (FailureMessageAccessor fma in fmas)
                {
                    if (fma.GetSeverity() == FailureSeverity.Error)
                    {
                        failuresAccessor.DeleteAllWarnings();
                        LINKo7GV._sErrorMessage = fma.CloneFailureMessage().GetDescriptionText();

                        return FailureProcessingResult.ProceedWithRollBack;
                    }
                    else
                        failuresAccessor.DeleteWarning(fma);
                }
            }
            else
            {
                foreach (FailureMessageAccessor fma in fmas)
                {
                    failuresAccessor.DeleteAllWarnings();
                }
            }

            return FailureProcessingResult.Continue;
        }

    }
    internal class HideAndAcceptDuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
    {
        /// <summary>
        /// Keeps the types already in the destination document whenever copied types share their
        /// names.
        /// </summary>
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }

    }
}
