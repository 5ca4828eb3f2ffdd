/*
 * Builds the ordered list of form items a mobile form screen shows (group headers, tables, grids
 * and single inputs) from a form definition and, optionally, a saved submission or a job. The
 * static factories load the form, from the remote service in LiveForm and from the local database
 * in CreateForm and CreateJob. BuildForm or CreateJob then walk the groups in Order and turn each
 * question into an Input through GetInputFor. A saved answer restores the option states of its
 * input, and table groups rebuild one row for each row number found in the submission. The
 * instance side wraps a list of FormItem with count, indexing, copying, lookup and validation over
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Forms.Common.Forms;
using Forms.Data;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Forms.Data.Services;
using Forms.Mobile.Components.FormItems.Inputs;
using SubmissionModel = Forms.Data.Entities.Models.SubmissionModel;

namespace Forms.Mobile.Components.FormItems
{
    public abstract class FormItemCollection : IEnumerable<FormItem>
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public int Count
        {
            get
            {
                return Items.Count;
            }
        }

        public SubmissionModel Submission { get; set; }

        /// <summary>
        /// Backing list for Count, the indexer, enumeration and Validate. The constructor sets it
        /// to an empty list, so none of these meet null on a new collection.
        /// </summary>
        protected List<FormItem> Items { get; set; }

        /// <summary>
        /// Indexes the list directly, so an index below zero or at or past Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public FormItem this[int idx]
        {
            get { return this.Items[idx]; }
        }

        public FormItemCollection()
        {
            this.Items = new List<FormItem>();
        }

        /// <summary>
        /// ToList returns a new list, so adding to it or removing from it leaves the collection
        /// unchanged, though the items themselves are shared.
        /// </summary>
        public List<FormItem> GetItems()
        {
            return this.Items.ToList();
        }

        /// <summary>
        /// Matches on ItemTypeID. SingleOrDefault returns null when no item matches and throws
        /// InvalidOperationException when more than one does.
        /// </summary>
        public FormItem GetItem(int id)
        {
            return this.Items.SingleOrDefault(s => s.ItemTypeID.Equals(id));
        }

        /// <summary>
        /// Every item is validated even after one fails, so each input runs its own check, and the
        /// result is true only if all of them pass.
        /// </summary>
        public bool Validate(bool completing = false)
        {
            var valid = true;
            foreach (Input item in this.Items)
            {
                if (!item.Validate(completing))
                {
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Fetches the form through the service manager instead of the local database and builds it
        /// with no submission, so no answers are loaded.
        /// </summary>
        public static async Task<FormItemCollection> LiveForm(int formID)
        {
            var service = new ServiceManager();
            var form = await service.Forms.Get(formID);
            var formEntity = new FormEntity(form);
            return BuildForm(formEntity, null);
        }

        /// <summary>
        /// When a submission id is given, the submission's FormID replaces the formID argument, so
        /// the caller may pass 0 in that case.
        /// </summary>
        public static async Task<FormItemCollection> CreateForm(int formID, Guid? formSubmissionID)
        {
            var formSubmission = default(SubmissionModel);
            if (formSubmissionID.HasValue)
            {
                formSubmission = await FormEntity.GetSubmissionAsync(formSubmissionID.Value);
                formID = formSubmission.FormID;
            }

            // Checked after the submission lookup, so it applies to the resolved id.
            if (formID < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(formID));
            }

            var form = await DatabaseManager.Database.Forms.Get(formID);
            if (form == null)
            {
                throw new ArgumentException($"Cannot find form {formID}.", nameof(formID));
            }
            return BuildForm(form, formSubmission);
        }

        /// <summary>
        /// Handles only non-header groups; header groups are turned into items by CreateJob.
        /// </summary>
        private static ObservableFormItemCollection BuildForm(FormEntity form, SubmissionModel formSubmission)
        {
            var items = new ObservableFormItemCollection();
            items.Title = form.Title;
            items.Description = form.Description;
            items.Submission = formSubmission;

            var normalGroups = form.Groups.Where(w => !w.IsHeader).OrderBy(o => o.Order);
            foreach (var group in normalGroups)
            {
                // A header item is added unless the "hide" option parses as true, but the group's
                // questions are still added either way. bool.Parse throws FormatException for text
                // other than true or false.
                if (!group.Options.ContainsKey("hide") || !bool.Parse(group.Options["hide"]))
                {
                    var groupItem = new GroupItem();
                    groupItem.SetOptions(group.Options);
                    items.Add(groupItem);
                }

                if (group.Type == "table")
                {
                    var table = new GroupTable(items);
                    table.ID = group.FormGroupID;
                    table.SetOptions(group.Options);
                    // The columns are template inputs built without answers, one per question in
                    // Order.
                    table.Columns = group.Questions.OrderBy(o => o.Order).Select(s => FormItemCollection.GetInputFor(s, null)).ToList();
                    table.BuildTotals();

                    if (formSubmission != null)
                    {
                        // The submission's answers for this group are split by Row, and each row
                        // becomes one table row with an input per question in Order. A question
                        // with no answer in that row gets an empty input, and two answers for one
                        // question in the same row make SingleOrDefault throw.
                        var rows = formSubmission.Questions.Where(w => w.GroupID.Equals(group.FormGroupID)).GroupBy(g => g.Row);
                        foreach (var row in rows)
                        {
                            var tableRow = table.Build();
                            foreach (var question in group.Questions.OrderBy(o => o.Order))
                            {
                                var answer = row.SingleOrDefault(w => w.QuestionID.Equals(question.FormQuestionID));
                                var input = GetInputFor(question, answer);
                                tableRow.AddInput(input);
                            }
                            table.AddRow(tableRow);
                        }
                    }
                    items.Add(table);
                }
                else
                {
                    var groupItems = new List<Input>();
                    foreach (var question in group.Questions.OrderBy(o => o.Order))
                    {
                        // The answer is matched by question id alone. With no submission it is
                        // null, and more than one match throws.
                        var answer = formSubmission?.Questions?.Where(w => w.QuestionID.Equals(question.FormQuestionID)).SingleOrDefault();
                        groupItems.Add(FormItemCollection.GetInputFor(question, answer));
                    }

                    // The "grid" option is the number of inputs per row. When it is absent the
                    // value is 1 and the inputs are added flat. int.Parse throws if the option is
                    // not an integer.
                    var grid = group.Options.ContainsKey("grid") ? int.Parse(group.Options["grid"]) : 1;
                    if (grid > 1)
                    {
                        // Decimal division keeps the remainder, for example 5 questions with grid
                        // 2 gives ceiling 2.5 = 3 rows, holding items 0–1, 2–3 and 4.
                        var rows = (int)Math.Ceiling(group.Questions.Count / (decimal)grid);
                        for (int r = 0; r < rows; r++)
                        {
                            var gridItem = new GridItem(items);
                            gridItem.Columns = grid;
                            gridItem.SetOptions(group.Options);
                            gridItem.AddRange(groupItems.Skip(grid * r).Take(grid));
                            items.Add(gridItem);
                        }
                    }
                    else
                    {
                        items.AddRange(groupItems);
                    }
                }
            }

            // Runs only after every item has been added.
            items.BindEvents();
            return items;
        }

        /// <summary>
        /// Builds a view of a job from the form's header groups only. Each question yields one
        /// input for each job detail whose ID equals the question id, so a question with no detail
        /// shows nothing and a question with three details shows three inputs.
        /// </summary>
        public static async Task<FormItemCollection> CreateJob(int formID, int jobID)
        {
            if (formID < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(formID));
            }

            if (jobID < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(jobID));
            }

            var job = await DatabaseManager.Database.Jobs.GetAsync(jobID);
            var form = await DatabaseManager.Database.Forms.Get(formID);
            if (form == null)
            {
                throw new ArgumentException($"Cannot find form {formID}.", nameof(formID));
            }

            var items = new ObservableFormItemCollection();
            items.Title = form.Title;
            items.Description = form.Description;

            var headerGroups = form.Groups.Where(w => w.IsHeader).OrderBy(o => o.Order);
            foreach (var group in headerGroups)
            {
                if (!group.Options.ContainsKey("hide") || !bool.Parse(group.Options["hide"]))
                {
                    var groupItem = new GroupItem();
                    groupItem.SetOptions(group.Options);
                    items.Add(groupItem);
                }

                var groupItems = new List<Input>();
                foreach (var question in group.Questions.OrderBy(o => o.Order))
                {
                    var answers = job.Details.Where(w => w.ID.Equals(question.FormQuestionID)).ToList();
                    foreach (var answer in answers)
                    {
                        var input = default(Input);
                        // Map and info questions keep their own input type. Every other type is
                        // shown as a textbox carrying the question's options, so its stored value
                        // appears as text.
                        if (question.FormTypeID == "map" || question.FormTypeID == "info")
                        {
                            input = GetInputFor(question, null);
                        }
                        else
                        {
                            input = GetInputFor("textbox");
                            input.SetOptions(question.Options);
                        }
                        // Events are switched off and the Enabled option is set to "False", so
                        // these inputs only display the job's values.
                        input.EventsDisabled = true;
                        input.SetOption(Input.OptionEnabled, "False");
                        if (answers != null)
                        {
                            input.SetValue(answer.Value);
                        }
                        groupItems.Add(input);
                    }
                }

                var grid = group.Options.ContainsKey("grid") ? int.Parse(group.Options["grid"]) : 1;
                if (grid > 1)
                {
                    // Rows are counted from the inputs, since a question shows once per job
                    // detail that matches it.
                    var rows = (int)Math.Ceiling(groupItems.Count / (decimal)grid);
                    for (int r = 0; r < rows; r++)
                    {
                        var gridItem = new GridItem(items);
                        gridItem.SetOptions(group.Options);
                        gridItem.Columns = grid;
                        gridItem.Items.AddRange(groupItems.Skip(grid * r).Take(grid));
                        items.Add(gridItem);
                    }
                }
                else
                {
                    items.AddRange(groupItems);
                }
            }
            return items;
        }

        /// <summary>
        /// Maps a type id to a new input by exact, case-sensitive match. An id that is not listed
        /// returns null.
        /// </summary>
        public static Input GetInputFor(string formTypeID)
        {
            var input = default(Input);
            switch (formTypeID)
            {
                case "textbox":
                    input = new TextItem();
                    break;
                case "checkbox":
                    input = new CheckBoxItem();
                    break;
                case "radio":
                    input = new RadioItem();
                    break;
                case "number":
                    input = new NumberItem();
                    break;
                case "range":
                    input = new RangeItem();
                    break;
                case "date":
                    input = new DateItem();
                    break;
                case "dropdown":
                    input = new DropdownItem();
                    break;
                case "info":
                    input = new InfoItem();
                    break;
                case "image":
                    input = new ImageItem();
                    break;
                case "time":
                    input = new TimeItem();
                    break;
                case "signature":
                    input = new SignatureItem();
                    break;
                case "hyperlink":
                    input = new LinkItem();
                    break;
                case "barcode":
                    input = new BarcodeItem();
                    break;
                case "map":
                    input = new MapItem();
                    break;
                case "contact":
                    input = new ContactItem();
                    break;
                case "calculated":
                    input = new CalculatedNumberItem();
                    break;
            }
            return input;
        }

        /// <summary>
        /// The question's FormTypeID must be one of the ids listed in the other overload, since the
        /// returned input is used straight away.
        /// </summary>
        public static Input GetInputFor(QuestionModel question, SubmissionQuestionModel answer, bool suppressEvents = false)
        {
            if (question == null)
            {
                throw new ArgumentNullException(nameof(question));
            }

            var input = GetInputFor(question.FormTypeID);
            input.Question = question;
            input.ID = question.FormQuestionID;
            input.FormID = question.FormID;
            input.SetOptions(question.Options);
            // When suppressEvents is true, the question's events are not wired. BuildForm never
            // passes it, so it stays false there.
            if (!suppressEvents)
            {
                input.SetEvents(question.Events);
            }

            if (answer != null)
            {
                // Option states are grouped by option and only the one with the highest
                // OptionStateID of each is kept. For example, states 4 and 9 of one option leave 9.
                // Null OptionStates passes null on.
                input.LoadOptionState(answer.OptionStates?.GroupBy(g => g.Option)
                    .Select(s => s.OrderBy(o => o.OptionStateID).Last()).ToDictionary(k => k.Option, v => v.Value));
                // Runs after the answer has been loaded, with completing left at false, so the
                // restored value is checked at once.
                input.Validate();
            }
            return input;
        }

        /// <summary>
        /// Yields from the live list, so changing Items while enumerating throws
        /// InvalidOperationException from List.
        /// </summary>
        public IEnumerator<FormItem> GetEnumerator()
        {
            foreach (var item in Items)
            {
                yield return item;
            }
        }

        /// <summary>
        /// The non-generic enumerator reuses the generic one, so both walk the same list in the
        /// same order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
