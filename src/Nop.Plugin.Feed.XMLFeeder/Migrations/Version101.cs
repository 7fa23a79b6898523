/*
 * Seeds the plugin's admin texts as locale resources: first an English set, then, if a language
 * with culture el-GR exists, a Greek set for that language alone. Up reads all languages and keeps
 * the Id of the first el-GR match in a local. It then writes the English dictionary and blocks
 * until it is done, and only after that writes the Greek dictionary under the saved Id. Both
 * writes go through the localization service's add-or-update call, so running Up again replaces
 * existing texts instead of adding second copies. Each key is "Plugins.Feed.XMLFeeder." plus a
 * setting name, and a ".Hint" suffix marks the tooltip text for that setting.
 */
using FluentMigrator;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Data.Migrations;
using Nop.Services.Localization;
using System.Collections.Generic;

namespace Nop.Plugin.Feed.XMLFeeder.Migrations
{
    /// <summary>
    /// The attribute gives the migration runner a timestamp string, which identifies and orders
    /// this migration, and a description. MigrationProcessType.NoMatter lets the migration run
    /// during both install and update. Deriving from AutoReversingMigration means only Up is
    /// written and Down is built from the FluentMigrator expressions that Up records. Up records
    /// none, because it only calls services, so a rollback does not remove these resources.
    /// </summary>
    [NopMigration("2022/11/06 11:24:16:2551770", "Add GetPicturesByAltitudeName", MigrationProcessType.NoMatter)]
    public class Version101 : AutoReversingMigration
    {
        #region Fileds

        /// <summary>
        /// Writes both resource dictionaries in Up. Each call is awaited synchronously with Wait()
        /// because Up is a synchronous override.
        /// </summary>
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Lists the languages so Up can find the Id of the el-GR language. The result is read
        /// through .Result for the same reason the writes use Wait().
        /// </summary>
        private readonly ILanguageService _languageService;
        private readonly IWorkContext _workContext;        

        #endregion
        #region Ctor

        /// <summary>
        /// The runner builds the migration with these services supplied by dependency injection.
        /// The constructor only stores them, so nothing is read or written until Up runs.
        /// </summary>
        public Version101(ILocalizationService localizationService, ILanguageService languageService, IWorkContext workContext) 
        {
            _localizationService = localizationService;
            _languageService = languageService;
            _workContext = workContext;
        }

        #endregion
        #region Methods

        /// <summary>
        /// On Up
        /// </summary>
        public override void Up()
        {
            //Εδώ προσθέτουμε τα διάφορα πεδία για το ονομά τους (παντα στο αγγλικό)
            var allLanguages = _languageService.GetAllLanguagesAsync().Result;

            // -1 stands for "no Greek language found". The later check is elGR > 0, so any Id of
            // zero or less skips the Greek pass. Example: with English at Id 1 and Greek at Id 2,
            // elGR becomes 2 and both passes run. With only English installed, elGR stays -1 and
            // only the English set is written.
            int elGR = -1;

            // The test is an exact, case-sensitive string comparison with "el-GR", so a language
            // whose culture is stored as "el-gr" or "el" is not picked up.
            foreach (Language lang in allLanguages)
                if (lang.LanguageCulture == "el-GR")
                {
                    // Keeps the first match. The break ends the loop, so if two languages had the
                    // el-GR culture, only the first would receive the Greek texts.
                    elGR = lang.Id;
                    break;
                }

            // English pass. No language id is passed, so the service writes these texts for every
            // language, el-GR included. Wait() must return before the Greek pass starts: the Greek
            // values then overwrite the English ones for el-GR, and the two writes cannot race. If
            // this write fails, Wait() rethrows the failure wrapped in an AggregateException, and
            // Up stops before the Greek pass.
            _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
            {
                ["Plugins.Feed.XMLFeeder.Body"] = "<br/><h4>Give the right values to [Free Shipping Cost] and [Shipping Cost],If you give 0 Values it will hidden the shipping Value. </h4>",
                ["Plugins.Feed.XMLFeeder.Store"] = "Store",
                ["Plugins.Feed.XMLFeeder.Store.Hint"] = "Select the stores gona pruduce the feed Files.",
                ["Plugins.Feed.XMLFeeder.StaticFilePath"] = "Location of XML File (Static)",
                ["Plugins.Feed.XMLFeeder.StaticFilePath.Hint"] = "Give this Location to XMLFeeder",
                ["Plugins.Feed.XMLFeeder.ClickHere"] = "Click Here",

                ["Plugins.Feed.XMLFeeder.Currency"] = "Currency",
                ["Plugins.Feed.XMLFeeder.Currency.Hint"] = "Select The Currency of produced XML file.",
                ["Plugins.Feed.XMLFeeder.Generate"] = "Create XML File",
                ["Plugins.Feed.XMLFeeder.SuccessResult"] = "The File Was Created",

                ["Plugins.Feed.XMLFeeder.ActivationCode"] = "Activation Code",
                ["Plugins.Feed.XMLFeeder.ActivationCode.Hint"] = "Pleace Provide Valid Activation Code otherwise contact with +305550100001 or +305550100002",

                ["Plugins.Feed.XMLFeeder.TaskEnabled"] = "Auto Generate XML File",
                ["Plugins.Feed.XMLFeeder.TaskEnabled.Hint"] = "Click Here to enable Auto XML File Generation.",

                ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes"] = "Period in Minutes",
                ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes.Hint"] = "Set The Minutes.",
                ["Plugins.Feed.XMLFeeder.TaskRestart"] = "If you change the Minutes of the Task Please Make restart of the applacation",

                ["Plugins.Feed.XMLFeeder.ImageSize"] = "Image Size",
                ["Plugins.Feed.XMLFeeder.FreeShippingCost"] = "Free Deliver After",
                ["Plugins.Feed.XMLFeeder.ShippingCost"] = "Delivery Cost",
                ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost"] = "COD Cost",
                ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock"] = "Out Of Stock Label",
                ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock.Hint"] = "When we dont have available in stock the product what label its gonna Use",
                ["Plugins.Feed.XMLFeeder.AvailableStockName"] = "In Stock Label",
                ["Plugins.Feed.XMLFeeder.AvailableStockName.Hint"] = "When we have available in stock the product what label its gonna Use",


                ["Plugins.Feed.XMLFeeder.Categories"] = "Categories",
                ["Plugins.Feed.XMLFeeder.Categories.Hint"] = "Select what categories will iterate , leave black to iterate all them.",

                ["Plugins.Feed.XMLFeeder.ColorAttribute"] = "Color",
                ["Plugins.Feed.XMLFeeder.ColorAttribute.Hint"] = "Pick up The Color Attributes , if leave black no colors will be analyze",
                
                ["Plugins.Feed.XMLFeeder.SizeAttribute"] = "Size",
                ["Plugins.Feed.XMLFeeder.SizeAttribute.Hint"] = "Pick up The Sizes Attributes , if leave black no sizes will be analyze",

                ["Plugins.Feed.XMLFeeder.FreeShippingCost.Hint"] = "if the product price is after this value the shipping cost will be cleared ,but if we have extra shipping cost on the product this cost will overide this value ",
                ["Plugins.Feed.XMLFeeder.ShippingCost.Hint"] = "Give Shipping Cost for all the products that they dont have shipping cost Price , leave blank if you are sendit whith out cost",
                ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost.Hint"] = "COD Cost for all the products (For Future Use)",
                ["Plugins.Feed.XMLFeeder.ShowNotAvailable"] = "Not Available",
                ["Plugins.Feed.XMLFeeder.ShowNotAvailable.Hint"] = "Select if you want to include not available products in the xml.",
                ["Plugins.Feed.XMLFeeder.ReverseCategorySelection"] = "Reverse category selection",
                ["Plugins.Feed.XMLFeeder.ReverseCategorySelection.Hint"] = "Reverse the category selection for exporting to XML.",
                ["Plugins.Feed.XMLFeeder.ExportFullDescription"] = "Export FullDescription",
                ["Plugins.Feed.XMLFeeder.ExportFullDescription.Hint"] = "Enable this to export fulldescription in xml",
                ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics"] = "Enable Skroutz Analytics",
                ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics.Hint"] = "Enable this to inject analytics JS scripts",
                ["Plugins.Feed.XMLFeeder.JSmainScript"] = "Tracking Code JS Snippet",
                ["Plugins.Feed.XMLFeeder.JSmainScript.Hint"] = "The following snippet just before closing either the <head> or <body> section in all of your website template pages.",
                ["Plugins.Feed.XMLFeeder.TrackingOrderScript"] = "Tracking an Order",
                ["Plugins.Feed.XMLFeeder.TrackingItems"] = "Tracking Items",

                ["Plugins.Feed.XMLFeeder.GetPicturesByAltitudeName"] = "Get Pictures By Altitude Name",

            }).Wait();

            //Midle< Locals for the GR Langijage
            if (elGR > 0)
            {
                // Greek pass. The same keys are written for the elGR language Id only, replacing
                // the English values the previous call just stored for that language; every other
                // language keeps English. The analytics and tracking entries are left in English
                // here as well. This set also adds GetPicturesByAltitudeName.Hint, which the
                // English set does not contain, so only el-GR gets a tooltip for that option.
                _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
                {
                    ["Plugins.Feed.XMLFeeder.Body"] = "<br/><h4>Δώστε απαραίτητα τιμές στα πεδία[Δωρρεάν Μεταφορά μετά απο] και [Καθορισμένο κόστος μεταφοράς],Αν δώστε μηδενικές τιμές στα παραπάνω δεν θα εμφανίζεται το κόστος αποστολής.</h4>",
                    ["Plugins.Feed.XMLFeeder.Store"] = "Κατάστημα",
                    ["Plugins.Feed.XMLFeeder.Store.Hint"] = "Διαλέξτε για ποιά καταστήματα θα παράγοντε τα αρχεία.",
                    ["Plugins.Feed.XMLFeeder.StaticFilePath"] = "Μονοπάτι παραγόμενου αρχείου (Στατικο)",
                    ["Plugins.Feed.XMLFeeder.StaticFilePath.Hint"] = "Το μονοπάτι παραγόμενου αρχείου. Είναι στατικό μονοπάτι για το κατάστημα σας που θα μοιράζεται με την υπηρεσία του XMLFeeder.",
                    ["Plugins.Feed.XMLFeeder.ClickHere"] = "Κάντε κλίκ",

                    ["Plugins.Feed.XMLFeeder.Currency"] = "Νόμισμα",
                    ["Plugins.Feed.XMLFeeder.Currency.Hint"] = "Διαλέξτε το νόμισμα για την εξαγωγή του αρχείου.",
                    ["Plugins.Feed.XMLFeeder.Generate"] = "Δημιουργία Αρχείου",
                    ["Plugins.Feed.XMLFeeder.SuccessResult"] = "Το αρχείο για το XMLFeeder δημιουργήθηκε",

                    ["Plugins.Feed.XMLFeeder.ActivationCode"] = "Κωδικός Ενεργοποίησης",
                    ["Plugins.Feed.XMLFeeder.ActivationCode.Hint"] = "Παρακαλώ εισάγετε τον κωδικός ενεργοποίησης για να λειτουργήσει η υπηρεσία/n Αν δεν διαθέτετε κωδικό καλέστε 5550100001",

                    ["Plugins.Feed.XMLFeeder.TaskEnabled"] = "Αυτόματη Παραγωγή Αρχείου",
                    ["Plugins.Feed.XMLFeeder.TaskEnabled.Hint"] = "Κάντε Κλικ εδώ αν θέλετε να παράγετε αυτόματα το αρχείο κάθε x Λεπτά.",

                    ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes"] = "Η περιοδός σε Λεπτά",
                    ["Plugins.Feed.XMLFeeder.GenerateStaticFileEachMinutes.Hint"] = "Όρισε τα λεπτά για την παραγωγή του αρχείου.",
                    ["Plugins.Feed.XMLFeeder.TaskRestart"] = "Αν αλλάξατε τον χρόνο δημιουργίας του αρχείου (παρακαλώ κάντε Restart την εφαρμογή)",

                    ["Plugins.Feed.XMLFeeder.ImageSize"] = "Μέγεθος της εικόνας προς δημιουργία",
                    ["Plugins.Feed.XMLFeeder.FreeShippingCost"] = "Δωρρεάν Μεταφορά μετά απο",
                    ["Plugins.Feed.XMLFeeder.ShippingCost"] = "Καθορισμένο κόστος μεταφοράς",
                    ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost"] = "Κόστος Αντικαταβολής",
                    ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock"] = "Εκτός Stock Ετικέτα",
                    ["Plugins.Feed.XMLFeeder.AvailableNameOnNoStock.Hint"] = "Όταν δεν θα υπάρχει σε διαθεσιμότητα (stock) ένα προϊόν πώς θέλετε να εμφανίζετε στο Feed",
                    ["Plugins.Feed.XMLFeeder.AvailableStockName"] = "Ετικέτα Διαθεσιμότητας",
                    ["Plugins.Feed.XMLFeeder.AvailableStockName.Hint"] = "Όταν υπάρχει σε διαθεσιμότητα (stock) ένα προϊόν πώς θέλετε να εμφανίζετε στο Feed",
                    ["Plugins.Feed.XMLFeeder.Categories"] = "Κατηγορίες",
                    ["Plugins.Feed.XMLFeeder.Categories.Hint"] = "Διαλέξτε το ποιές κατηγορίες θα γίνονται εξαγωγή , αν το αφήστε κενο θα παίρνει όλες τις κατηγορίες.",
                    ["Plugins.Feed.XMLFeeder.ColorAttribute"] = "Χρώμα",
                    ["Plugins.Feed.XMLFeeder.ColorAttribute.Hint"] = "Διαλέξτε τις ιδιότητες του χρώματος , αν το αφήσετε κενό θα απενεργοποιήθει η δυνατότητα ανάλυσης χρώματος (για να είναι ορατή η ιδιότητα θα πρέπει στο είδος να υπάρχουνε συνδιασμοί χρωμάτων με μεγεθών)",
                    ["Plugins.Feed.XMLFeeder.SizeAttribute"] = "Μέγεθος",
                    ["Plugins.Feed.XMLFeeder.SizeAttribute.Hint"] = "Διαλέξτε τις ιδιότητες του μεγέθους , αν το αφήσετε κενό θα απενεργοποιήθει η δυνατότητα ανάλυσης μεγέθους",
                    ["Plugins.Feed.XMLFeeder.FreeShippingCost.Hint"] = "Μετά από ποιό ποσό δεν θα χρεώνετε η αποστολή (Αυτή η τιμή θα αντικατασταθεί αν τα προϊόντα έχουνε κόστος μεταφοράς και θα μηδενιζει αυτόματα όταν το προϊόν έχει FreeShipping ενεργό)",
                    ["Plugins.Feed.XMLFeeder.ShippingCost.Hint"] = "Δώστε ένα προκαθορισμένο κόστος μεταφοράς (Θα ισχύει για όλα τα προιόντα) , δώστε 0 για δωρρεάν πάντα απο το πρώτο λεπτό ή αν υπάρχει κόστος μεταφοράς στο προϊόν θα πάρει εκείνο",
                    ["Plugins.Feed.XMLFeeder.CashOnDeliveryCost.Hint"] = "Εφάπαξ Κόστος Αντικαταβολής , αν δεν έχετε κόστος αντικαταβολής αφήστετο 0 για δωρρεάν",
                    ["Plugins.Feed.XMLFeeder.ShowNotAvailable"] = "Μη Διαθέσιμα",
                    ["Plugins.Feed.XMLFeeder.ShowNotAvailable.Hint"] = "Διαλέξτε αν θα περιλαμβάνονται στην λίστα τα μη διαθέσιμα προϊόντα.",
                    ["Plugins.Feed.XMLFeeder.ReverseCategorySelection"] = "Αναστροφή επιλογής κατηγοριών",
                    ["Plugins.Feed.XMLFeeder.ReverseCategorySelection.Hint"] = "Μόνο οι κατηγοριές που ΔΕΝ θα βρίσκονται στην λίστα των κατηγοριών θα εξάγονται στο XML.",
                    ["Plugins.Feed.XMLFeeder.ExportFullDescription"] = "Πλήρη Περιγραφή",
                    ["Plugins.Feed.XMLFeeder.ExportFullDescription.Hint"] = "Εξαγωγή της πλήρης περιγραφής στο αρχείο XML",
                    ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics"] = "Ενεργοποίηση του Skroutz Analytics",
                    ["Plugins.Feed.XMLFeeder.EnableSkroutzAnalytics.Hint"] = "Enable this to inject analytics JS scripts",
                    ["Plugins.Feed.XMLFeeder.JSmainScript"] = "Tracking Code JS Snippet",
                    ["Plugins.Feed.XMLFeeder.JSmainScript.Hint"] = "The following snippet just before closing either the <head> or <body> section in all of your website template pages.",
                    ["Plugins.Feed.XMLFeeder.TrackingOrderScript"] = "Tracking an Order", 
                    ["Plugins.Feed.XMLFeeder.TrackingItems"] = "Tracking Items",
                    ["Plugins.Feed.XMLFeeder.GetPicturesByAltitudeName"] = "Φωτογραφίες απο περιγραφή",
                    ["Plugins.Feed.XMLFeeder.GetPicturesByAltitudeName.Hint"] = "Θα ψάχνει στις περιγραφές των ALT για να φέρει όλες τις εικόνες ανα χαρακτηριστικό *Αφορά μονο προϊόντα με χαρακτηριστικά",
                }, elGR).Wait();
            }


        }

        #endregion
    }
}
