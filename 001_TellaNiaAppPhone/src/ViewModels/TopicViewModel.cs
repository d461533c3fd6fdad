/*
 * Lets the user edit the topic texts of up to three fields of the right held in TempDataStore. The
 * constructor reads that right and, when it has one to three fields, copies each field and its
 * Topic into the numbered slots and sets the matching IsTopic flags. SaveTopics writes the edited
 * texts back into the fields, stores the right again and returns the non-empty topics joined with
 * semicolons.
 */
using TellaNia.App.Phone.Models;

namespace TellaNia.App.Phone.ViewModels
{
    public class TopicViewModel : BaseViewModel
    {
        private Right right;
        private string topic1;
        private string topic2;
        private string topic3;
        /// <summary>
        /// Show which of the three slots hold a field; only the first Fields.Count of them are set
        /// to true.
        /// </summary>
        private bool isTopic1;
        private bool isTopic2;
        private bool isTopic3;
        private Field field1;
        private Field field2;
        private Field field3;

        public Right Right
        {
            get => right;
            set
            {
                right = value;
                OnPropertyChanged(nameof(Right));
            }
        }

        public string Topic1
        {
            get => topic1;
            set
            {
                topic1 = value;
                OnPropertyChanged(nameof(Topic1));
            }
        }

        public string Topic2
        {
            get => topic2;
            set
            {
                topic2 = value;
                OnPropertyChanged(nameof(Topic2));
            }
        }

        public string Topic3
        {
            get => topic3;
            set
            {
                topic3 = value;
                OnPropertyChanged(nameof(Topic3));
            }
        }


        public bool IsTopic1
        {
            get => isTopic1;
            set
            {
                isTopic1 = value;
                OnPropertyChanged(nameof(IsTopic1));
            }
        }

        public bool IsTopic2
        {
            get => isTopic2;
            set
            {
                isTopic2 = value;
                OnPropertyChanged(nameof(IsTopic2));
            }
        }

        public bool IsTopic3
        {
            get => isTopic3;
            set
            {
                isTopic3 = value;
                OnPropertyChanged(nameof(IsTopic3));
            }
        }

        public Field Field1
        {
            get => field1;
            set
            {
                field1 = value;
                OnPropertyChanged(nameof(Field1));
            }
        }

        public Field Field2
        {
            get => field2;
            set
            {
                field2 = value;
                OnPropertyChanged(nameof(Field2));
            }
        }

        public Field Field3
        {
            get => field3;
            set
            {
                field3 = value;
                OnPropertyChanged(nameof(Field3));
            }
        }

        /// <summary>
        /// TempDataStore must already hold a selected right with a non-null Behaviour.Fields,
        /// because both are dereferenced during construction.
        /// </summary>
        public TopicViewModel()
        {
            //Methoden aufrufen
            LoadTopics();
        }

        public void LoadTopics()
        {
            // The flags are reset first, so a right whose field count is outside 1 to 3, including
            // 0, shows no slot; Field and Topic values keep their old contents in that case.
            IsTopic1 = false;
            IsTopic2 = false;
            IsTopic3 = false;
            Right = TempDataStore.GetSelectedRight();

            // The three checks match exact counts. For example, two fields fill Field1, Field2 and
            // their topics, while Field3 and Topic3 stay untouched and IsTopic3 stays false.
            if (Right.Behaviour.Fields.Count == 1)
            {
                Field1 = Right.Behaviour.Fields[0];
                Topic1 = Field1.Topic;
                IsTopic1 = true;
            }

            if (Right.Behaviour.Fields.Count == 2)
            {
                Field1 = Right.Behaviour.Fields[0];
                Field2 = Right.Behaviour.Fields[1];
                Topic1 = Field1.Topic;
                Topic2 = Field2.Topic;
                IsTopic1 = true;
                IsTopic2 = true;
            }

            if (Right.Behaviour.Fields.Count == 3)
            {
                Field1 = Right.Behaviour.Fields[0];
                Field2 = Right.Behaviour.Fields[1];
                Field3 = Right.Behaviour.Fields[2];
                Topic1 = Field1.Topic;
                Topic2 = Field2.Topic;
                Topic3 = Field3.Topic;
                IsTopic1 = true;
                IsTopic2 = true;
                IsTopic3 = true;
            }
        }

        /// <summary>
        /// Writes back by the same count rules as LoadTopics. A count outside 1 to 3 writes nothing
        /// back, but the right is still stored and the string is still built.
        /// </summary>
        public string SaveTopics()
        {
            string topics = "";
            if (Right.Behaviour.Fields.Count == 1)
            {
                Field1.Topic = Topic1;
                Right.Behaviour.Fields[0] = Field1;
            }
            else if (Right.Behaviour.Fields.Count == 2)
            {
                Field1.Topic = Topic1;
                Field2.Topic = Topic2;
                Right.Behaviour.Fields[0] = Field1;
                Right.Behaviour.Fields[1] = Field2;
            }
            else if (Right.Behaviour.Fields.Count == 3)
            {
                Field1.Topic = Topic1;
                Field2.Topic = Topic2;
                Field3.Topic = Topic3;
                Right.Behaviour.Fields[0] = Field1;
                Right.Behaviour.Fields[1] = Field2;
                Right.Behaviour.Fields[2] = Field3;
            }

            //speichern
            TempDataStore.SetSelectedRight(Right);

            // A separator is put only between non-empty topics, so Topic1 empty and Topic2 "B"
            // gives "B".
            if (!string.IsNullOrEmpty(Topic1))
            {
                // For example, Topic1 A, an empty Topic2 and Topic3 C give A;C.
                topics = Topic1;
            }

            if (!string.IsNullOrEmpty(Topic2))
            {
                // The join reads all three Topic properties whatever the field count is.
                topics += (topics == "" ? "" : ";") + Topic2;
            }

            if (!string.IsNullOrEmpty(Topic3))
            {
                topics += (topics == "" ? "" : ";") + Topic3;
            }

            return topics;
        }
    }
}
