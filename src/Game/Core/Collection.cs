/*
 * Loads a JSON text asset from Resources at "Collections/" plus the key a subclass sets,
 * deserializes it into the model type with a ModelConverter, and returns that cached model from
 * Get. Init must run after _key is set.
 */
using Game.Model;
using Game.Runtime;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Core
{
    public abstract class Collection<TModel> : ICollection
    {
        protected TModel _model;
        protected string _key;
        
        public virtual void Init()
        {
            var asset = Resources.Load<TextAsset>($"Collections/{_key}");
            _model = JsonConvert.DeserializeObject<TModel>(asset.text, new ModelConverter());
        }
        
        public virtual TModel Get()
        {
            return _model;
        }

        /// <summary>
        /// Builds the key as "collection_" followed by the enum member's name passed through
        /// PascalToSnake.
        /// </summary>
        protected string GetKey(CollectionType type)
        {
            return "collection_" + type.ToString().PascalToSnake();
        }
    }
}
