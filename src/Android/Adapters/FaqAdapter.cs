/*
 * Feeds an expandable list with FAQ groups, pairing header i with FAQ entry i, so _faqs needs an
 * entry for every header. Group and child rows are plain TextViews. A child shows its question,
 * followed on the next line by its HTML answer when the question is marked opened. Nothing here
 * changes IsOpened, so the caller sets it and refreshes the list.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// FAQ groups with their questions; an opened question shows its answer under it.
    /// </summary>
    public class FaqAdapter : BaseExpandableListAdapter
    {
        Context _context;
        List<string> _headers;
        List<FAQModel> _faqs;

        public FaqAdapter(Context context, List<string> headers, List<FAQModel> faqs)
        {
            _context = context;
            _headers = headers;
            _faqs = faqs;
        }

        public override int GroupCount => _headers.Count;

        public override bool HasStableIds => false;

        /// <summary>
        /// A group whose Questions is null has no children instead of throwing.
        /// </summary>
        public override int GetChildrenCount(int groupPosition) => _faqs[groupPosition].Questions?.Count ?? 0;

        public override Object GetGroup(int groupPosition) => _headers[groupPosition];

        public override Object GetChild(int groupPosition, int childPosition) => _faqs[groupPosition].Questions[childPosition].QuestionText;

        public override long GetGroupId(int groupPosition) => groupPosition;

        /// <summary>
        /// Child ids repeat across groups; with HasStableIds false the list does not rely on them
        /// being unique.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // Reuses convertView only when it is a TextView, which every row returned here is.
            TextView textView = convertView as TextView ?? new TextView(_context);
            textView.Text = _headers[groupPosition];
            return textView;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            TextView textView = convertView as TextView ?? new TextView(_context);
            var question = _faqs[groupPosition].Questions[childPosition];
            // Example: an opened question "Q" with answer "<b>A</b>" renders Q, a line break, then
            // a bold A; a closed one shows only Q.
            textView.TextFormatted = StringHelper.GetHtml(question.IsOpened ? $"{question.QuestionText}<br/>{question.AnswerHtml}" : question.QuestionText);
            return textView;
        }
    }
}
