/*
 * Picks the UI strategy object for the current product: DefaultUIStrategy when there is no product
 * name, when the machine is not a notebook, or when anything fails; otherwise whatever
 * NotebookMappings reports for the product name.
 */
using evreNia.Notebook.Contracts.Mappings;
using torveNex.App.Common.UIStrategy;
using torveNex.App.Utils;
using System;

namespace torveNex.App.Common.Factory
{
    public class UIStrategyFacotry
    {
        public static UIStrategyBase CreateUIStrategyFacotry()
        {
            try
            {
                // An empty or null product name goes straight to the default strategy, without the
                // notebook check.
                var currendtProductName = ConstConfig.NotebookProductName;
                if (string.IsNullOrEmpty(currendtProductName))
                {
                    return new DefaultUIStrategy();
                }
                var result = evreNia.Notebook.Contracts.EnumUIStrategy.DefaultUI;
                // On a machine that is not a notebook, result stays DefaultUI whatever the product
                // name is.
                if (Utils.Utils.IsNotebook())
                {
                    result = NotebookMappings.GetNotebookUIType(currendtProductName);
                }
                
                switch (result)
                {
                    case evreNia.Notebook.Contracts.EnumUIStrategy.RimbookUI:
                        return new RimbookUIStrategy();
                    case evreNia.Notebook.Contracts.EnumUIStrategy.UltrabookUI:
                        return new UltrabookUIStrategy();
                    case evreNia.Notebook.Contracts.EnumUIStrategy.DefaultUI:
                    // Any enum value without a case of its own also falls back to the default
                    // strategy.
                    default:
                        return new DefaultUIStrategy();
                }
            }
            catch (Exception)
            {
            }

            // Reached only when the try block throws, because every path inside it returns.
            return new DefaultUIStrategy();
        }
    }
}
