/*
 * Shapes FAQ data as groups, each holding a list of Question items; both classes carry a position,
 * an update time in UTC and the id of who updated them.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    public class Question
    {
        public int Id { get; set; }
        public int FaqGroupId { get; set; }
        public string QuestionText { get; set; }
        public string AnswerHtml { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        public int UpdatedBy { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// IsOpened is the only Question property with no counterpart in FAQModel.
        /// </summary>
        public bool IsOpened { get; set; }
    }

    public class FAQModel
    {
        public int Id { get; set; }
        public int Position { get; set; }
        public string Name { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        public int UpdatedBy { get; set; }
        public List<Question> Questions { get; set; }
    }
}
