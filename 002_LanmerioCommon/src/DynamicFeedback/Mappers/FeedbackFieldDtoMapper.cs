/*
 * Turns a feedback field DTO into a FieldItemViewModel. The field kind is chosen from the numeric
 * Type, and the whole DTO is passed along.
 */
using System;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.DynamicFeedback.Responses;

namespace Lanmerio.Common.DynamicFeedback.Mappers;

public static class FeedbackFieldDtoMapper
{
    public static FieldItemViewModel ToFieldViewModel(this FeedbackFieldDto fieldDto)
    {
        // Codes 1 to 11 map in order to Bool, DateTime, Date, Integer, Float, ListSelection,
        // TextField50, TextField250, TextField500, TextFieldUnlimited and File. For example, Type
        // 8 gives TextField250.
        switch (fieldDto.Type)
        {
            case 1:
                return new FieldItemViewModel(FieldType.Bool, fieldDto);
            case 2:  
                return new FieldItemViewModel(FieldType.DateTime, fieldDto);
            
            case 3:
                return new FieldItemViewModel(FieldType.Date, fieldDto);
            
            case 4:
                return new FieldItemViewModel(FieldType.Integer, fieldDto);
           
            case 5:
                return new FieldItemViewModel(FieldType.Float, fieldDto);
            
            case 6:
                return new FieldItemViewModel(FieldType.ListSelection, fieldDto);
            
            case 7:
                return new FieldItemViewModel(FieldType.TextField50, fieldDto);
            
            case 8:
                return new FieldItemViewModel(FieldType.TextField250, fieldDto);
            
            case 9:
                return new FieldItemViewModel(FieldType.TextField500, fieldDto);
            
            case 10:
                return new FieldItemViewModel(FieldType.TextFieldUnlimited, fieldDto);
            
            case 11:
                return new FieldItemViewModel(FieldType.File, fieldDto);
            
            // Any other code, such as 0, 12 or a negative, gives Undefined instead of throwing, so
            // every field still gets a view model.
            default:
                return new FieldItemViewModel(FieldType.Undefined, fieldDto);
        }
    }
    
}
