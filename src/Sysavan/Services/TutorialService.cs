/*
 * Tracks which question-type tutorials the player has seen, as bit flags in one persisted
 * TutorialCache record, and reads the first-game and tutorial-completion flags live from the
 * account data. The cache is loaded once in the constructor. It stays null until
 * CreateCacheIfNotExists inserts one, and becomes null again after ClearCache. While it is null,
 * every tutorial counts as seen, and SetQuestionTutorialAsSeen returns without writing.
 */
using System.Linq;
using Sysavan.DataAccess;
using Sysavan.Domain.Enums;

namespace Sysavan.Services
{
	public class TutorialService : ITutorialService
	{
		#region fields

		private readonly IAccountService _accountService;
		private readonly IRepository _repository;
		private TutorialCache _tutorialCache;

		#endregion

		public bool isFirstGamePlayed => _accountService.data.isFirstGamePlayed;

		public bool isTutorialCompleted => _accountService.data.isTutorialCompleted;

		public TutorialService(IAccountService accountService, IRepository repository)
		{
			_accountService = accountService;
			_repository = repository;
			_tutorialCache = _repository.GetAll<TutorialCache>().FirstOrDefault();
		}

		public void ClearCache()
		{
			_repository.DeleteAll<TutorialCache>();
			_tutorialCache = null;
		}

		public void CreateCacheIfNotExists()
		{
			if (_tutorialCache != null)
				return;

			_tutorialCache = new TutorialCache();
			_repository.Insert(_tutorialCache);
		}

		public bool IsSeenQuestionTutorial(Category category)
		{
			if (_tutorialCache == null)
				return true;

			var questionType = GetQuestionType(category);
			// Bit test: with seenQuestionTypes = 5 (binary 101), a type whose value is 4 gives 5 &
			// 4 = 4, so it counts as seen; a type whose value is 2 gives 0.
			return (_tutorialCache.seenQuestionTypes & (int)questionType) != 0;
		}

		public void SetQuestionTutorialAsSeen(Category category)
		{
			var questionType = GetQuestionType(category);
			if (IsSeenQuestionTutorial(category))
				return;
			// Addition sets the flag only because the check above returns early when the bits
			// overlap; for example, 5 + 2 = 7.
			_tutorialCache.seenQuestionTypes += (int)questionType;
			_repository.Update(_tutorialCache);
		}

		/// <summary>
		/// Any category not listed falls to QuadrupleQuestion, so all such categories share a
		/// single seen flag.
		/// </summary>
		private QuestionType GetQuestionType(Category category)
		{
			switch (category)
			{
				case Category.MemoryMatrix:
					return QuestionType.MemoryMatrix;
				case Category.MemoryMatch:
					return QuestionType.MemoryMatch;
				case Category.MemoryWheel:
					return QuestionType.MemoryWheel;
				case Category.TripleAddends:
					return QuestionType.ThreeAddends;
				case Category.Dissimilar:
					return QuestionType.Dissimilar;
				case Category.Maximum:
					return QuestionType.Maximum;
				case Category.Symmetry:
					return QuestionType.Symmetry;
				case Category.WordTable:
					return QuestionType.WordsTable;
				case Category.MakeWord:
					return QuestionType.MakingWords;
				default:
					return QuestionType.QuadrupleQuestion;
			}
		}
	}
}
