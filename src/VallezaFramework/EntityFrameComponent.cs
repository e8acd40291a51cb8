using System.Linq;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// Marks a scene object as an entity that EntityFrameComponent finds by its entity name.
    /// </summary>
    public class EntityItem : MonoBehaviour
    {
        public string entityName;
        public string descriptionName;

        /// <summary>
        /// Takes the object's current name as the entity's name.
        /// </summary>
        public void SetCurrentGameObjectName()
        {
            entityName = gameObject.name;
        }
    }

    /// <summary>
    /// Finds the components of entities by entity name, hidden ones too.
    /// </summary>
    public class EntityFrameComponent
    {
        public static EntityFrameComponent Instance { get; } = new EntityFrameComponent();

        public T GetEntity<T>(string entityName) where T : Component
        {
            return Object.FindObjectsOfType<EntityItem>(true).FirstOrDefault(e => e.entityName == entityName)?.GetComponent<T>();
        }
    }
}
